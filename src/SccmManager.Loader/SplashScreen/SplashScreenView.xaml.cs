using System.Windows;

namespace SccmManager.Loader.SplashScreen
{
    /// <summary>
    /// Splash shown while the loader reads its configuration
    /// </summary>
    public partial class SplashScreenView : Window
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
