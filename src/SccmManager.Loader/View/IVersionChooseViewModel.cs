/*
 * Declares a view model contract that is initialized from a LocalAppDataManager.
 */
using SccmManager.Loader.Model;

namespace SccmManager.Loader.View
{
	public interface IVersionChooseViewModel
	{
		#region Methods
		void Initialize(LocalAppDataManager localAppDataManager);
		#endregion
	}
}
