/*
 * Declares a table view contract whose single method best-fits the columns.
 */
using DevExpress.Xpf.Grid;

namespace SccmManager.Loader.Services
{
	public interface ITableViewService
	{
		#region Methods
		void BestFitColumns();
        #endregion
    }
}
