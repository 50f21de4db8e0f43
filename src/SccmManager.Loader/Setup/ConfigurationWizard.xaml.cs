/*
 * Code-behind for the configuration wizard window, which clears the selection in its grid once the
 * XAML has loaded.
 */
using System.Windows;

namespace SccmManager.Loader.Setup
{
    public partial class ConfigurationWizard : DevExpress.Xpf.Core.ThemedWindow
    {
        public ConfigurationWizard()
        {
            InitializeComponent();
            GridControl.UnselectAll();
        }
    }
}
