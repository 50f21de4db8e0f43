/*
 * A view-model service that moves keyboard focus to the next element from the attached property
 * grid. If the attached object is not a PropertyGridControl, it does nothing.
 */
using System.Windows.Input;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.PropertyGrid;

namespace SccmManager.Loader.Services
{
    public class PropertyGridService : ServiceBase, IPropertyGridService
    {
        public void MoveNext()
        {
            var propertyGrid = AssociatedObject as PropertyGridControl;
            propertyGrid?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
