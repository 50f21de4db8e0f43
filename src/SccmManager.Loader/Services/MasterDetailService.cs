/*
 * A DevExpress MVVM service that lets a view model expand or collapse a master row in the attached
 * GridControl. It finds the row's index from its data object. Nothing happens when the service is
 * not attached to a grid or the row is null.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;

namespace SccmManager.Loader.Services
{
    public class MasterDetailService : ServiceBase, IMasterDetailService
    {
        private GridControl Grid => AssociatedObject as GridControl;

        public void ExpandMasterRow(object row)
            => SetIsRowExpanded(row, true);

        public void CollapseMasterRow(object row)
            => SetIsRowExpanded(row, false);

        private void SetIsRowExpanded(object row, bool expand)
        {
            if (Grid is null || row is null) return;

            var index = Grid.DataController.FindRowByRowValue(row, -1);
            Grid.SetMasterRowExpanded(index, expand, null);
        }
    }
}
