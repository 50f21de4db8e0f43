/*
 * Holds editable setup settings (server name, installation, client and download directories,
 * config file name and IIS application path) and tracks whether any of them changed. Each property
 * setter returns early on an equal value. Otherwise it stores the value and calls
 * OnPropertyChanged, which raises PropertyChanged and then sets HasChanges to true. IgnoreChanges
 * suppresses that flag. Properties marked YamlIgnore are left out of YAML serialization.
 */
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using SccmManager.ClientLoader.Annotations;
using smcTeam.Helpers;
using YamlDotNet.Serialization;

namespace SccmManager.Loader.Model.Setup
{
    public class ClientSetupConfiguration : INotifyPropertyChanged, IConfigurationItem, IHasChanges
    {
        private string m_installationPath;

        private string m_clientDirectory;

        private string m_clientDownloadDirectory;

        private string m_clientConfigFilename;

        private string m_iisApplicationPath;

        private bool m_hasChanges;

        private string m_fileName;

        private string m_clientUpdateFile;

        private string m_server;

        /// <summary>
        /// ReadOnly(true) only hints to component-model editors such as a property grid; code can
        /// still assign the value.
        /// </summary>
        [ReadOnly(true)]
        [YamlIgnore]
        public string FileName
        {
            get => m_fileName;
            set
            {
                if (value == m_fileName)
                {
                    return;
                }

                m_fileName = value;
                OnPropertyChanged();
            }
        }

        [YamlIgnore]
        [ReadOnly(true)]
        public string ClientUpdateFile
        {
            get => m_clientUpdateFile;
            set
            {
                if (value == m_clientUpdateFile)
                {
                    return;
                }

                // Raising IgnoreChanges around the notification drops the HasChanges = true inside
                // OnPropertyChanged, so updating this value never marks the settings as changed;
                // afterwards the flag is false whatever it was before.
                IgnoreChanges = true;
                m_clientUpdateFile = value;
                OnPropertyChanged();
                IgnoreChanges = false;
            }
        }

        /// <summary>
        /// While true, every write to HasChanges is ignored, including clearing it to false.
        /// </summary>
        [YamlIgnore]
        public bool IgnoreChanges { get; set; }

        [YamlIgnore]
        public bool HasChanges
        {
            get => m_hasChanges;
            set
            {
                // This guard comes before the equality check, so an ignored write raises no
                // notification either.
                if (IgnoreChanges)
                {
                    return;
                }

                if (value == m_hasChanges)
                {
                    return;
                }

                m_hasChanges = value;
                OnPropertyChanged();
            }
        }

        public string Server
        {
            get => m_server;
            set
            {
                if (value == m_server)
                {
                    return;
                }

                m_server = value;
                OnPropertyChanged();
            }
        }

        public string InstallationPath
        {
            get => m_installationPath;
            set
            {
                if (value == m_installationPath)
                {
                    return;
                }

                m_installationPath = value;
                OnPropertyChanged();
            }
        }

        public string ClientDirectory
        {
            get => m_clientDirectory;
            set
            {
                if (value == m_clientDirectory)
                {
                    return;
                }

                m_clientDirectory = value;
                OnPropertyChanged();
            }
        }

        public string ClientDownloadDirectory
        {
            get => m_clientDownloadDirectory;
            set
            {
                if (value == m_clientDownloadDirectory)
                {
                    return;
                }

                m_clientDownloadDirectory = value;
                OnPropertyChanged();
            }
        }

        public string ClientConfigFilename
        {
            get => m_clientConfigFilename;
            set
            {
                if (value == m_clientConfigFilename)
                {
                    return;
                }

                m_clientConfigFilename = value;
                OnPropertyChanged();
            }
        }

        public string IISApplicationPath
        {
            get => m_iisApplicationPath;
            set
            {
                if (value == m_iisApplicationPath)
                {
                    return;
                }

                m_iisApplicationPath = value;
                OnPropertyChanged();
            }
        }

        public ClientSetupConfiguration()
        {
            // These fields are set directly so the defaults raise no notification, but Server goes
            // through its setter, so a new instance already has HasChanges set to true.
            m_installationPath = "";
            m_clientDirectory = "";
            m_clientDownloadDirectory = "";
            m_clientConfigFilename = "<client config filename>";
            m_iisApplicationPath = "<iis application path>";

            // Server becomes the local host name plus the DNS domain suffix when there is one; for
            // example, host "build01" in domain "corp" gets the separator and "corp" appended.
            var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            Server = Dns.GetHostName();
            // A machine without a domain keeps its plain host name.
            domainName = string.IsNullOrEmpty(domainName) ? "" : "<domain separator>" + domainName;
            // The suffix is skipped when the host name already ends with it, so it is never
            // doubled; with no domain, EndsWith("") is true and nothing is added.
            if (!Server.EndsWith(domainName))
            {
                Server += domainName;
            }
        }

        public override string ToString()
        {
            return "<client setup configuration>";
        }

        #region PropertyChange

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // HasChanges is excluded because clearing it to false calls back here and would
            // otherwise set it straight back to true; propertyName must be non-null, which
            // CallerMemberName supplies.
            if (!propertyName.Equals(nameof(HasChanges)))
            {
                HasChanges = true;
            }
        }

        #endregion PropertyChange
    }
}
