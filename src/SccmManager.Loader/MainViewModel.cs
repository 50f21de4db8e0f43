using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using SccmManager.ClientLoader;
using SccmManager.Loader.Model;
using smcTeam.Helpers;
using smcTeam.Helpers.LanguageTranslation;

namespace SccmManager.Loader
{
    /// <summary>
    /// The loader's flow: reads SccmApp.yml, checks the server for a newer client, updates it and
    /// starts it
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Fields

        private string[] m_args;
        // AppConfig's own defaults stand until SccmApp.yml is read, so an error before can be shown
        private AppConfig m_appConfig = new AppConfig();
        private LocalAppDataManager m_localAppDataManager;

        #endregion

        #region Properties

        public string Title
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string Message
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public double Progress
        {
            get { return GetValue<double>(); }
            set { SetValue(value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps the arguments and starts the work off the UI thread
        /// </summary>
        public void InitializeArgs(string[] args)
        {
            m_args = args;
            Task.Run(Run);
        }

        private void Run()
        {
            try
            {
                m_appConfig = AppConfig.Load(Path.Combine(DirectoryHelper.GetCurrentDirectory(), "SccmApp.yml"));
                Title = m_appConfig.ApplicationTitle;

                DirectoryManager dirMng = DirectoryManager.CreateNew(m_appConfig.Server, m_appConfig.ServerPath, m_appConfig.ServerEnableSSL, m_appConfig.BasePath);
                m_localAppDataManager = new LocalAppDataManager(dirMng, m_appConfig.Server, m_appConfig.ClientZipFile, m_appConfig.ClientExecutable, m_appConfig.MaxBackups);
                m_localAppDataManager.UpdateProgressChanged += (sender, e) =>
                {
                    Message = e.Message;
                    Progress = (double)e.ProgressPercentage;
                };
                m_localAppDataManager.Initialize(m_appConfig.ClientConfigFile, new LanguageTranslater());
                ShowWindow();

                ClientConfig clientConfig = m_localAppDataManager.ClientConfig;
                if (clientConfig.MaintenanceMode)
                {
                    throw new MaintenanceException(clientConfig.MaintenanceText);
                }

                if (!string.IsNullOrEmpty(clientConfig.InfoText))
                {
                    Message = clientConfig.InfoText;
                    Thread.Sleep(TimeSpan.FromSeconds(clientConfig.SplashScreenTimeSeconds));
                }

                if (m_localAppDataManager.VersionOutOfDate)
                {
                    m_localAppDataManager.UpdateCompleted += OnUpdateCompleted;
                    m_localAppDataManager.UpdateClient(false);
                }
                else
                {
                    StartClient();
                }
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        private void OnUpdateCompleted(object sender, UpdateCompletedEventArgs e)
        {
            try
            {
                if (e.Exception != null)
                {
                    throw e.Exception;
                }

                StartClient();
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        /// <summary>
        /// An executable client is started with the program's arguments and the loader ends; a
        /// library client's window becomes the main window and the loader's window closes
        /// </summary>
        private void StartClient()
        {
            if (m_localAppDataManager.IsExecutable)
            {
                m_localAppDataManager.StartClientExecutable(string.Join(" ", m_args));
                Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                Window loaderWindow = Application.Current.MainWindow;
                Application.Current.MainWindow = m_localAppDataManager.LoadClient<Window>();
                Application.Current.MainWindow.Show();
                loaderWindow.Close();
            });
        }

        /// <summary>
        /// Shows the loader's window in place of the splash; runs after App has shown the splash
        /// </summary>
        private void ShowWindow()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.MainWindow.Show();
                DXSplashScreen.Close();
            });
        }

        /// <summary>
        /// Shows the error's message and ends the program after ErrorScreenTimeoutSeconds
        /// </summary>
        private void ShowError(Exception exception)
        {
            ShowWindow();
            Message = exception.Message;
            Thread.Sleep(TimeSpan.FromSeconds(m_appConfig.ErrorScreenTimeoutSeconds));
            Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
        }

        #endregion
    }
}
