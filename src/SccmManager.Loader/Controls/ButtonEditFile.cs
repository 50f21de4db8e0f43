/*
 * A DevExpress button editor whose default button opens a file picker and writes the chosen file's
 * path into EditValue; cancelling the dialog leaves the value as it was.
 */
using System.Windows;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;

namespace SccmManager.Loader.Controls
{
    public class ButtonEditFile : ButtonEdit
    {
        public ButtonEditFile()
        {
            DefaultButtonClick += OnDefaultButtonClick;
        }

        protected override void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new DXOpenFileDialog();

            if (openFileDlg.ShowDialog() == false)
                return;

            EditValue = openFileDlg.FileName;
        }
    }
}
