namespace SccmManager.Loader
{
    /// <summary>
    /// The loader window; its DataContext is a <see cref="MainViewModel"/>
    /// </summary>
    public partial class MainWindow : DevExpress.Xpf.Core.ThemedWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
