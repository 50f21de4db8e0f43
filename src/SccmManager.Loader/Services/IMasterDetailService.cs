/*
 * Declares how master rows, passed as untyped objects, are expanded or collapsed.
 */
namespace SccmManager.Loader.Services
{
	public interface IMasterDetailService
	{
		void ExpandMasterRow(object row);

		void CollapseMasterRow(object row);
	}
}
