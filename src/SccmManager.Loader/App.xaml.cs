/*
 * Picks one of three startup paths from command-line keys supplied by GetPrivate.GetPublicInt32.
 * One key selects setup mode. With a second key, a client setup runs unattended from a YAML
 * configuration in the current directory, with optional path and server overrides, and the process
 * exits. Without that second key, an administrator gets a configuration wizard and anyone else is
 * refused. Without the setup key, the main window is created, given the arguments and shown behind
 * a splash screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using DevExpress.Xpf.Core;
using FuncLib;
using SccmManager.ClientLoader;
using SccmManager.Loader.Model;
using SccmManager.Loader.Model.Setup;
using SccmManager.Loader.Setup;
using SccmManager.Loader.SplashScreen;
using smcTeam.Helpers;
using ProtectedStrings;

namespace SccmManager.Loader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            // The process count includes the current process, so more than one means another
            // instance is already running; a specific command-line key lets a second instance
            // start anyway.
            if (Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name).Length > 1 && !FLibCMD.CheckForCommandLineKey(e.Args, GetPrivate.GetPublicInt32(0)))
            {
                MessageBox.Show(GetPrivate.GetPublicInt32(14), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                Environment.Exit(1);
            }


            if (FLibCMD.CheckForCommandLineKey(e.Args, GetPrivate.GetPublicInt32(90)))
            {
                if (FLibCMD.CheckForCommandLineKey(e.Args, GetPrivate.GetPublicInt32(104)))
                {
                    try
                    {
                        string customInstallationPath = null;
                        string server = null;
                        // Both overrides are optional; a missing, empty or whitespace value leaves
                        // the YAML setting unchanged, as checked below.
                        if (FLibCMD.CheckForCommandLineKey(e.Args, GetPrivate.GetPublicInt32(120), true))
                        {
                            customInstallationPath = FLibCMD.GetCommandLineValue(e.Args, GetPrivate.GetPublicInt32(120));
                        }
                        if (FLibCMD.CheckForCommandLineKey(e.Args, GetPrivate.GetPublicInt32(146), true))
                        {
                            server = FLibCMD.GetCommandLineValue(e.Args, GetPrivate.GetPublicInt32(146));
                        }
                        ClientSetupConfiguration setupconfig = null;
                        string configPath = Path.Combine(DirectoryHelper.GetCurrentDirectory(), GetPrivate.GetPublicInt32(162));
                        // A missing file is thrown so the catch below handles it and the process
                        // ends with exit code 1.
                        if(!File.Exists(configPath))
                        {
                            throw new FileNotFoundException(configPath);
                        }
                        setupconfig = Serializer.DeserializeYaml<ClientSetupConfiguration>(configPath);
                        if (!string.IsNullOrWhiteSpace(customInstallationPath))
                        {
                            setupconfig.InstallationPath = customInstallationPath;
                        }
                        if (!string.IsNullOrWhiteSpace(server))
                        {
                            setupconfig.Server = server;    
                        }
                        var setup = new ClientSetup(setupconfig, new Logging(string.Empty, GetPrivate.GetPublicInt32(196)));
                        // The process ends here on success, so in unattended mode the
                        // administrator check and wizard below are never reached.
                        setup.Start();
                        Environment.Exit(0);
                    }
                    catch (Exception exception)
                    {
                        // Unattended failures go to the console as message plus stack trace, with
                        // no dialog.
                        Console.WriteLine(exception.Message + GetPrivate.GetPublicInt32(230) + exception.StackTrace);
                        Environment.Exit(1);
                    }
                    
                }
                // The wizard needs the current Windows identity to be in the built-in
                // Administrators role; after it closes, startup continues to base.OnStartup.
                if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    var wizard = new ConfigurationWizard();
                    wizard.ShowDialog();
                }
                else
                {
                    MessageBox.Show(GetPrivate.GetPublicInt32(240), "", MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    Environment.Exit(1);
                }

            }
            else
            {
                MainWindow = new MainWindow();
                ((MainViewModel)MainWindow.DataContext).InitializeArgs(e.Args);
                DXSplashScreen.Show<SplashScreenView>(WindowStartupLocation.CenterScreen);
            }
            base.OnStartup(e);
        }

        
        #endregion Methods

    }
}
