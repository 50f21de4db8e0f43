/*
 * Declares one parameterless operation, MoveNext, for a property grid.
 */
namespace SccmManager.Loader.Services
{
	public interface IPropertyGridService
	{
		void MoveNext();
	}
}
