/*
 * Drives a WPF setup wizard that loads three YAML configuration objects, shows them for editing
 * and runs a client setup job. The constructor loads or creates the setup configuration and the
 * client configuration and writes them to disk, loads the app configuration, and builds the
 * ClientSetup whose tasks the view lists. Folder and file commands write their picks back into
 * ClientSetup.Configuration. OnSave writes out each configuration item that reports changes. Start
 * runs the setup off the UI thread and then reads the client executable's file version back into
 * the client configuration.
 */
namespace SccmManager.Loader.Setup
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.Native;
    using DevExpress.Xpf.Dialogs;
    using Microsoft.Win32;
    using SccmManager.ClientLoader;
    using SccmManager.Loader.Model;
    using SccmManager.Loader.Model.Setup;
    using SccmManager.Loader.Services;
    using smcTeam.Helpers;


    /// <summary>
    /// Services are looked up through the DevExpress service container on every read. Callers use
    /// the null-conditional operator only for the property grid service.
    /// </summary>
    public class ConfigurationWizardViewModel : ViewModelBase
    {
        protected IMasterDetailService MasterDetailService
        {
            get { return GetService<IMasterDetailService>(); }
        }

        protected IDispatcherService DispatcherService
        {
            get { return GetService<IDispatcherService>(); }
        }

        protected ITableViewService TableViewService
        {
            get { return GetService<ITableViewService>(); }
        }

        protected IPropertyGridService PropertyGridService
        {
            get { return GetService<IPropertyGridService>(); }
        }

        #region Fields


        /// <summary>
        /// Lock object handed to WPF binding so the task collection wrapped by TaskView can be
        /// updated from the thread that runs ClientSetup.Start.
        /// </summary>
        private readonly object _syncLock;
        /// <summary>
        /// Set only in the constructor. It stays null if construction fails before it is assigned,
        /// which is what ForceUpdateCommand's can-execute check relies on.
        /// </summary>
        private readonly ClientConfig m_clientConfig;
        /// <summary>
        /// Loaded from SccmApp.yml. It supplies the server settings for logging and the client
        /// executable name used by GetClientVersion.
        /// </summary>
        private readonly AppConfig m_appConfig;

        #endregion

        #region Properties
        
        /// <summary>
        /// Set once by the constructor. It stays null in design mode or when loading fails, so
        /// every handler that reads ClientSetup.Configuration then throws and shows the error.
        /// </summary>
        public ClientSetup ClientSetup { get; set; }

        /// <summary>
        /// Default collection view over the task copy made in the constructor. It is not rebuilt
        /// later.
        /// </summary>
        public ICollectionView TaskView { get; set; }


        /// <summary>
        /// True while OnStart waits for ClientSetup.Start. It is cleared afterwards whether the run
        /// succeeded or failed.
        /// </summary>
        public bool IsBusy
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Holds the setup configuration, the app configuration and the client configuration, in
        /// that order. OnSave walks this list, and SaveCommand's can-execute check reads it.
        /// </summary>
        public DXObservableCollection<IConfigurationItem> ConfigurationItems
        {
            get { return GetValue<DXObservableCollection<IConfigurationItem>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Typed as object so the view can select any of the configuration items. The constructor
        /// and ForceUpdate both point it at the client configuration.
        /// </summary>
        public object SelectedConfigurationItem
        {
            get { return GetValue<object>(); }
            set { SetValue(value); }
        }

        public DXObservableCollection<ITaskItem> Tasks
        {
            // Each read builds a new collection copied from ClientSetup.Tasks, so the select loops
            // each work on their own wrapper; only the task items themselves are shared. With no
            // ClientSetup the result is an empty collection.
            get { return new DXObservableCollection<ITaskItem>(ClientSetup?.Tasks ?? new List<ITaskItem>()); }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get { return m_saveCommand; }
        }


        public ICommand SetInstallationPathCommand
        {
            get { return m_setInstallationPathCommand; }
        }

        public ICommand SetClientUpdateFileCommand
        {
            get { return m_setClientUpdateFileCommand; }
        }

        public ICommand SetClientDirectoryCommand
        {
            get { return m_setClientDirectoryCommand; }
        }

        public ICommand SetClientDownloadDirectoryCommand
        {
            get { return m_setClientDownloadDirectoryCommand; }
        }
        

        public ICommand SelectAllCommand
        {
            get { return m_selectAllCommand; }
        }

        public ICommand UnselectAllCommand
        {
            get { return m_unselectAllCommand; }
        }

        public ICommand StartCommand
        {
            get { return m_startCommand; }
        }

        public ICommand WindowLoadedCommand
        {
            get { return m_windowLoadedCommand; }
        }

        public ICommand GetCurrentVersionCommand
        {
            get { return m_getCurrentVersionCommand; }
        }

        public ICommand ForceUpdateCommand
        {
            get { return m_forceUpdateCommand; }
        }

        #endregion



        #region Constructor


        /// <summary>
        /// All commands are created before the try block, so the view can bind to them even in
        /// design mode or after a failed load.
        /// </summary>
        public ConfigurationWizardViewModel()
        {
            _syncLock = new object();

            // Replaces the process-wide MetadataLocator.Default with one that carries metadata for
            // the three configuration types. It runs before any of those objects are created or
            // shown.
            MetadataLocator.Default = MetadataLocator.Create()
                .AddMetadata<ClientConfigMetadata>()
                .AddMetadata<ClientSetupConfigurationMetadata>()
                .AddMetadata<AppConfigMetadata>();


            #region Command Initialization

            // Save is enabled only when an item that implements IHasChanges reports changes. A
            // null ConfigurationItems gives false.
            m_saveCommand = new DelegateCommand(OnSave, () =>
            {
                return ConfigurationItems?.OfType<IHasChanges>().Any(obj => obj.HasChanges) ?? false;
            });
            m_setInstallationPathCommand = new DelegateCommand<object>(OnSetInstallationPath);
            m_setClientUpdateFileCommand = new DelegateCommand(OnSetClientUpdateFile);
            m_setClientDirectoryCommand = new DelegateCommand(OnSetClientDirectory);
            m_setClientDownloadDirectoryCommand = new DelegateCommand(OnSetClientDownloadDirectory);
            m_startCommand = new DelegateCommand(OnStart);
            m_windowLoadedCommand = new DelegateCommand(OnWindowLoaded);
            m_getCurrentVersionCommand = new DelegateCommand(OnGetCurrentVersion);
            m_selectAllCommand = new DelegateCommand(OnSelectAll);
            m_unselectAllCommand = new DelegateCommand(OnUnselectAll);
            // Without a client config, after a failed start, there is nothing to force.
            m_forceUpdateCommand = new DelegateCommand(OnForceUpdate, () => m_clientConfig != null);

            #endregion


            try
            {
                // Returning here leaves ClientSetup, the configuration objects and TaskView all
                // null.
                if (IsInDesignMode)
                {
                    return;
                }


                #region ClientSetup
                ClientSetupConfiguration setupConfig;
                // Both YAML files live in the directory returned by
                // DirectoryHelper.GetCurrentDirectory(false). Only the setup configuration gets
                // defaults when its file is missing.
                string setupConfigFileName = Path.Combine(DirectoryHelper.GetCurrentDirectory(false), "ClientSetupConfiguration.yml");
                if (File.Exists(setupConfigFileName))
                {
                    setupConfig = Serializer.DeserializeYaml<ClientSetupConfiguration>(setupConfigFileName);
                    // FileName is set after deserialization because OnSave uses it as the target
                    // path when writing back.
                    setupConfig.FileName = setupConfigFileName;
                }
                else
                {
                    setupConfig = new ClientSetupConfiguration();
                    setupConfig.FileName = setupConfigFileName;
                    // Registry.GetValue returns null when the key is missing and the null default
                    // when only the value is missing, so both fall back to the default folder.
                    setupConfig.InstallationPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\ConfigMgr10\Setup_x64", "Installation Directory", null)?.ToString() ?? @"C:\Program Files\Microsoft Configuration Manager";
                    setupConfig.ClientDownloadDirectory = @"ccmsetup";
                    setupConfig.IISApplicationPath = "/ClientApp";

                    // With the default path, ClientDirectory becomes "Client" only if "C:\Program
                    // Files\Microsoft Configuration Manager\Client" exists. Otherwise it is empty,
                    // and Path.Combine skips empty parts, so GetClientVersion then looks for the
                    // executable directly in the installation folder.
                    if (Directory.Exists(Path.Combine(setupConfig.InstallationPath, @"Client")))
                    {
                        setupConfig.ClientDirectory = "Client";
                    }
                    else
                    {
                        setupConfig.ClientDirectory = string.Empty;
                    }

                    // The defaults are written at once, so the next start takes the File.Exists
                    // branch.
                    Serializer.SerializeYaml(setupConfig, setupConfig.FileName);
                }
                #endregion

                #region AppConfig
                string appConfigFileName = Path.Combine(DirectoryHelper.GetCurrentDirectory(false), "SccmApp.yml");
                // No default is made for the app configuration. A read failure jumps to the catch
                // below and leaves everything after this point unset.
                m_appConfig = Serializer.DeserializeYaml<AppConfig>(appConfigFileName);
                m_appConfig.FileName = appConfigFileName;
                #endregion

                // Only the logging directory of the DirectoryManager is used here, to create the
                // ClientSetup log.
                DirectoryManager dirMng = DirectoryManager.CreateNew(m_appConfig.Server, m_appConfig.ServerPath, m_appConfig.ServerEnableSSL, m_appConfig.BasePath);
                ClientSetup = new ClientSetup(setupConfig, new Logging(dirMng.Directories.Logging, "ClientSetup"));
                ClientSetup.CurrentTaskChanged += OnCurrentTaskChanged;
                // Made once ClientSetup is set, so the view shows its tasks; the synchronization
                // is registered on the collection that the view wraps.
                DXObservableCollection<ITaskItem> tasks = Tasks;
                TaskView = CollectionViewSource.GetDefaultView(tasks);
                BindingOperations.EnableCollectionSynchronization(tasks, _syncLock);

                // With the default values, this resolves to "C:\Program Files\Microsoft
                // Configuration Manager\ccmsetup\" followed by ClientConfigFilename.
                string clientConfigFilename = Path.Combine(ClientSetup.Configuration.InstallationPath, ClientSetup.Configuration.ClientDownloadDirectory, ClientSetup.Configuration.ClientConfigFilename);
                if (File.Exists(clientConfigFilename))
                {
                    m_clientConfig = Serializer.DeserializeYaml<ClientConfig>(clientConfigFilename);
                    m_clientConfig.FileName = clientConfigFilename;
                }
                else
                {
                    // When no client configuration exists, one is created with a fixed initial
                    // VersionString and saved right away.
                    m_clientConfig = new ClientConfig()
                    {
                        VersionString = "5.0.9078.1010"
                    };
                    m_clientConfig.FileName = clientConfigFilename;
                    Serializer.SerializeYaml(m_clientConfig, clientConfigFilename);
                }



                // The flags are cleared after all loading and defaulting. Whatever the assignments
                // above did to them, the Save command starts disabled.
                setupConfig.HasChanges = false;
                m_clientConfig.HasChanges = false;
                m_appConfig.HasChanges = false;


                // Passing true makes a missing path or executable give null instead of an
                // exception, so the constructor continues.
                string version = GetClientVersion(true);

                ConfigurationItems = new DXObservableCollection<IConfigurationItem>
                {
                    ClientSetup.Configuration,
                    m_appConfig,
                    m_clientConfig,
                };

                // This step comes after ConfigurationItems is built, because OnSave iterates that
                // list. The new VersionString is expected to mark the client configuration changed
                // so that OnSave writes it.
                if (!string.IsNullOrWhiteSpace(version) && version != m_clientConfig.VersionString)
                {
                    MessageBox.Show($"The client in the directory has been updated to version '{version}'", 
                        string.Empty,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    m_clientConfig.VersionString = version;
                    OnSave();
                }

                SelectedConfigurationItem = m_clientConfig;
            }
            catch (Exception exception)
            {
                // Any failure leaves the rest of the constructor undone, so ClientSetup,
                // m_clientConfig or ConfigurationItems may stay null; the commands then report an
                // error or can't be executed.
                MessageBox.Show(exception.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        /// <summary>
        /// Tasks returns a new wrapper, but its items are the setup's own task objects, so setting
        /// IsEnabled here changes them. Read-only tasks keep their state.
        /// </summary>
        private void OnUnselectAll()
        {
            foreach (var task in Tasks)
            {
                if (!task.IsReadOnly)
                {
                    task.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Mirrors OnUnselectAll: it enables every task that is not read-only.
        /// </summary>
        private void OnSelectAll()
        {
            foreach (var task in Tasks)
            {
                if (!task.IsReadOnly)
                {
                    task.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Unlike the constructor, this reads the version with exceptions enabled, so a missing
        /// path or file is reported to the user.
        /// </summary>
        private void OnGetCurrentVersion()
        {
            try
            {
                m_clientConfig.VersionString = GetClientVersion();
                PropertyGridService?.MoveNext();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the path InstallationPath\ClientDirectory\ClientExecutable and returns that
        /// file's FileVersion. For example, with ClientDirectory "Client" and an executable named
        /// "x.exe", it reads "&lt;install&gt;\Client\x.exe".
        /// </summary>
        private string GetClientVersion(bool ignoreException = false)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ClientSetup.Configuration.InstallationPath))
                {
                    throw new Exception("Installation path cannot be empty.");
                }

                if (string.IsNullOrWhiteSpace(m_appConfig.ClientExecutable))
                {
                    throw new Exception("Client executable cannot be empty.");
                }

                string path = Path.Combine(ClientSetup.Configuration.InstallationPath, ClientSetup.Configuration.ClientDirectory, m_appConfig.ClientExecutable);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("File not found: " + path, path);
                }

                return FileVersionInfo.GetVersionInfo(path).FileVersion;
            }
            catch
            {
                // With ignoreException set, every failure, including the checks above and a null
                // ClientSetup, gives null. Otherwise the original exception is rethrown unchanged.
                if (ignoreException)
                {
                    return null;
                }
                throw;
            }

        }

        private void OnCurrentTaskChanged(object sender, ITaskItem task)
        {
        }

        private void OnWindowLoaded()
        {
            
        }

        #endregion

        /// <summary>
        /// Runs as async void from the command. The await resumes on the UI thread, so the version
        /// update and IsBusy changes run there. Any exception is caught and shown, and the method
        /// continues to clear IsBusy.
        /// </summary>
        private async void OnStart()
        {
            try
            {
                foreach (var task in Tasks)
                {
                    // Rows are collapsed before the run starts. A missing MasterDetailService
                    // throws here, and the catch reports it before IsBusy is ever set.
                    MasterDetailService.CollapseMasterRow(task);
                }

                IsBusy = true;
                // ClientSetup.Start runs on a thread-pool thread. The task view stays responsive
                // through the synchronization registered with _syncLock.
                await Task.Factory.StartNew(ClientSetup.Start);
                // The version refresh after a run is written with IgnoreChanges set, presumably so
                // it does not count as a user edit. It is read first, so a failure leaves
                // IgnoreChanges unset.
                string version = GetClientVersion();
                m_clientConfig.IgnoreChanges = true;
                m_clientConfig.VersionString = version;
                m_clientConfig.IgnoreChanges = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Stamps the local current time into ForceUpdateDate and selects the client configuration
        /// so it is shown. The value reaches disk only through Save.
        /// </summary>
        private void OnForceUpdate()
        {
            m_clientConfig.ForceUpdateDate = DateTime.Now;
            SelectedConfigurationItem = m_clientConfig;
        }

        /// <summary>
        /// The dialog starts at InstallationPath\ClientDirectory when that folder exists, and
        /// otherwise at the installation path. Only the last path segment is stored. For example,
        /// picking "C:\Program Files\Microsoft Configuration Manager\Client" stores "Client", which
        /// is later combined with InstallationPath again.
        /// </summary>
        private void OnSetClientDirectory()
        {
            try
            {
                DXFolderBrowserDialog dialog = new DXFolderBrowserDialog();
                dialog.ShowNewFolderButton = false;

                if (!string.IsNullOrWhiteSpace(ClientSetup.Configuration.InstallationPath))
                {
                    string path = Path.Combine(ClientSetup.Configuration.InstallationPath, ClientSetup.Configuration.ClientDirectory);
                    if (Directory.Exists(path))
                    {
                        dialog.SelectedPath = path;
                    }
                    else
                    {
                        dialog.SelectedPath = ClientSetup.Configuration.InstallationPath;
                    }
                }

                bool? result = dialog.ShowDialog();
                // Only an explicit false counts as cancel. A null dialog result goes on to store
                // the selected path.
                if (result.HasValue && !result.Value)
                {
                    return;
                }

                ClientSetup.Configuration.ClientDirectory = dialog.SelectedPath.Split('\\').LastOrDefault();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as OnSetClientDirectory, but for the download folder, and it allows creating a
        /// new folder. Its last segment becomes the middle part of the client configuration path
        /// built in the constructor.
        /// </summary>
        private void OnSetClientDownloadDirectory()
        {
            try
            {
                DXFolderBrowserDialog dialog = new DXFolderBrowserDialog();
                dialog.ShowNewFolderButton = true;

                if (!string.IsNullOrWhiteSpace(ClientSetup.Configuration.InstallationPath))
                {
                    string path = Path.Combine(ClientSetup.Configuration.InstallationPath, ClientSetup.Configuration.ClientDownloadDirectory);
                    if (Directory.Exists(path))
                    {
                        dialog.SelectedPath = path;
                    }
                    else
                    {
                        dialog.SelectedPath = ClientSetup.Configuration.InstallationPath;
                    }
                }

                bool? result = dialog.ShowDialog();
                if (result.HasValue && !result.Value)
                {
                    return;
                }

                ClientSetup.Configuration.ClientDownloadDirectory = dialog.SelectedPath.Split('\\').LastOrDefault();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The dialog runs outside the try block, and its filter only allows a file named
        /// ccmsetup.zip. The archive is checked for ccmsetup.exe, whose version is compared with
        /// the stored client version. A version mismatch only informs the user, and the zip path is
        /// still stored.
        /// </summary>
        private void OnSetClientUpdateFile()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = "ccmsetup.zip"; // Default file name
            dialog.Filter = "ccmsetup.zip|ccmsetup.zip";

            bool? result = dialog.ShowDialog();
            if (!result.HasValue || !result.Value)
            {
                return;
            }

            try
            {
                using (ZipArchive archive = ZipFile.Open(dialog.FileName, ZipArchiveMode.Read))
                {
                    // Entry.Name is the file name without folders, compared after lower-casing. A
                    // ccmsetup.exe in any folder of the archive matches, and the first one found
                    // is used.
                    ZipArchiveEntry file = archive.Entries.FirstOrDefault(e => e.Name.ToLower().Equals("ccmsetup.exe"));
                    if (file == null)
                    {
                        MessageBox.Show("File 'ccmsetup.exe' not found in zip file", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    string tempDir = Path.Combine(Path.GetTempPath(), "ccmsetup");
                    string tempFile = Path.Combine(tempDir, file.Name);
                    if (!Directory.Exists(tempDir))
                    {
                        Directory.CreateDirectory(tempDir);
                    }

                    // Overwrites a ccmsetup.exe left in the temp folder by an earlier run whose
                    // cleanup did not happen.
                    file.ExtractToFile(tempFile, true);
                    
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(tempFile);
                    // The extracted file's version is compared with the stored VersionString,
                    // which comes either from the client configuration file or from a version
                    // refresh.
                    if (!m_clientConfig.VersionString.Equals(version.FileVersion))
                    {
                        MessageBox.Show($"The client version in the zip file is different from that in the actual client. " +
                                        $"The former is '{m_clientConfig.VersionString}' while the latter '{version.FileVersion}'",
                            "Version Info",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }


                    // The whole temporary folder is removed only after the comparison. An
                    // exception before this point leaves it behind.
                    Directory.Delete(tempDir, true);
                }

                // Reached only when the executable was found. It runs after the archive has been
                // disposed.
                ClientSetup.Configuration.ClientUpdateFile = dialog.FileName;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }



        }

        /// <summary>
        /// Unlike the two folder commands below it, this stores the full selected path. The dialog
        /// starts at the current installation path.
        /// </summary>
        private void OnSetInstallationPath(object obj)
        {
            try
            {
                DXFolderBrowserDialog dialog = new DXFolderBrowserDialog();
                dialog.ShowNewFolderButton = false;
                dialog.SelectedPath = ClientSetup.Configuration.InstallationPath;


                bool? result = dialog.ShowDialog();
                if (result.HasValue && !result.Value)
                {
                    return;
                }

                ClientSetup.Configuration.InstallationPath = dialog.SelectedPath;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each changed item is written to its own FileName, and its flag is cleared right after.
        /// If one write throws, the loop stops there. Items already written stay clean, and later
        /// items keep HasChanges.
        /// </summary>
        private void OnSave()
        {
            try
            {
                foreach (var configurationItem in ConfigurationItems)
                {
                    if (configurationItem.HasChanges)
                    {
                        Serializer.SerializeYaml(configurationItem, configurationItem.FileName);
                        configurationItem.HasChanges = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message ?? "", string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        #region Fields - Commands

        /// <summary>
        /// The command fields are readonly and assigned only in the constructor. Each property
        /// getter returns the same instance every time.
        /// </summary>
        private readonly ICommand m_startCommand;
        private readonly ICommand m_saveCommand;
        private readonly ICommand m_unselectAllCommand;
        private readonly ICommand m_selectAllCommand;
        private readonly ICommand m_setInstallationPathCommand;
        private readonly ICommand m_setClientUpdateFileCommand;
        private readonly ICommand m_setClientDirectoryCommand;
        private readonly ICommand m_setClientDownloadDirectoryCommand;
        private readonly ICommand m_windowLoadedCommand;
        private readonly ICommand m_getCurrentVersionCommand;
        private readonly ICommand m_forceUpdateCommand;

        #endregion
    }
}
