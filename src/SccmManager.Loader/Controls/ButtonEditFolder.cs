/*
 * A DevExpress button editor whose default button opens a folder browser and writes the chosen
 * folder's path into EditValue; cancelling the dialog keeps the previous value.
 */
using System.Windows;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;

namespace SccmManager.Loader.Controls
{
    public class ButtonEditFolder : ButtonEdit
    {
        public ButtonEditFolder()
        {
            DefaultButtonClick += OnDefaultButtonClick;
        }

        protected override void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new DXFolderBrowserDialog
            {
                ShowNewFolderButton = false,
                SelectedPath = EditValue?.ToString() ?? string.Empty
            };

            if (openFileDlg.ShowDialog() == false)
                return;

            EditValue = openFileDlg.SelectedPath;
        }
    }
}
