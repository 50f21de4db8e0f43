/*
 * Resizes each column of the attached TableView's grid to fit its content. Unlike the other
 * services, it throws when it is attached to anything other than a TableView.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;

namespace SccmManager.Loader.Services
{
    public class TableViewService : ServiceBase, ITableViewService
    {
        public void BestFitColumns()
        {
            if (AssociatedObject is TableView view)
            {
                foreach (var column in view.Grid.Columns)
                {
                    view.BestFitColumn(column);
                }
            }
            else
            {
                throw new System.Exception($"Tried to use a service associated with {typeof(TableView)} but actually references {AssociatedObject.GetType()}");
            }
        }
    }
}
