/*
 * Holds the loader's settings and tracks whether any of them has changed since the object was
 * created. Each property setter skips values equal to the current one, then raises
 * PropertyChanged, and that call marks HasChanges true. Setting IgnoreChanges freezes the flag.
 * The constructor writes its defaults straight into the fields, so a new instance starts with
 * HasChanges false. Save and Load pass the object through the shared YAML serializer, and the
 * members marked YamlIgnore are left out of the file.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SccmManager.ClientLoader.Annotations;
using SccmManager.Loader.Model.Setup;
using smcTeam.Helpers;
using YamlDotNet.Serialization;

namespace SccmManager.Loader.Model
{
    public class AppConfig : INotifyPropertyChanged, IConfigurationItem, IHasChanges
    {
        private string m_applicationTitle;
        private string m_server;
        private string m_serverPath;
        private bool m_serverEnableSsl;

        // Client Section
        private string m_clientExecutable;
        private string m_clientConfigFile;
        private string m_clientZipFile;
        private int m_errorScreenTimeoutSeconds;
        private string m_explicitLanguage;
        private string m_basePath;
        private int m_maxBackups;

        /// <summary>
        /// Backing field for HasChanges, the dirty flag that is set by every other property change.
        /// </summary>
        private bool m_hasChanges;
        /// <summary>
        /// Not stored in YAML, and marked read-only so property editors do not offer it for
        /// editing.
        /// </summary>
        [YamlIgnore][ReadOnly(true)] public string FileName { get; set; }
        /// <summary>
        /// While this is true, the HasChanges setter ignores every assignment, including a reset to
        /// false.
        /// </summary>
        [YamlIgnore] public bool IgnoreChanges { get; set; }

        [YamlIgnore]
        public bool HasChanges
        {
            get => m_hasChanges;
            set
            {
                if (IgnoreChanges) return;
                // The equality check stops the flag from raising a second notification when it
                // already holds that value.
                if (value == m_hasChanges) return;
                m_hasChanges = value;
                // This raises PropertyChanged("HasChanges"), and the name check in
                // OnPropertyChanged stops it from setting the flag again.
                OnPropertyChanged();
            }
        }

        public string ApplicationTitle
        {
            get => m_applicationTitle;
            set
            {
                if (value == m_applicationTitle) return;
                m_applicationTitle = value;
                OnPropertyChanged();
            }
        }

        public string Server
        {
            get => m_server;
            set
            {
                if (value == m_server) return;
                m_server = value;
                OnPropertyChanged();
            }
        }

        public string ServerPath
        {
            get => m_serverPath;
            set
            {
                if (value == m_serverPath) return;
                m_serverPath = value;
                OnPropertyChanged();
            }
        }

        public bool ServerEnableSSL
        {
            get => m_serverEnableSsl;
            set
            {
                if (value == m_serverEnableSsl) return;
                m_serverEnableSsl = value;
                OnPropertyChanged();
            }
        }

        public string ClientExecutable
        {
            get => m_clientExecutable;
            set
            {
                if (value == m_clientExecutable) return;
                m_clientExecutable = value;
                OnPropertyChanged();
            }
        }
        public string ClientConfigFile
        {
            get => m_clientConfigFile;
            set
            {
                if (value == m_clientConfigFile) return;
                m_clientConfigFile = value;
                OnPropertyChanged();
            }
        }
        public string ClientZipFile
        {
            get => m_clientZipFile;
            set
            {
                if (value == m_clientZipFile) return;
                m_clientZipFile = value;
                OnPropertyChanged();
            }
        }
        public int ErrorScreenTimeoutSeconds
        {
            get => m_errorScreenTimeoutSeconds;
            set
            {
                if (value == m_errorScreenTimeoutSeconds) return;
                m_errorScreenTimeoutSeconds = value;
                OnPropertyChanged();
            }
        }


        public string ExplicitLanguage
        {
            get => m_explicitLanguage;
            set
            {
                if (value == m_explicitLanguage) return;
                m_explicitLanguage = value;
                OnPropertyChanged();
            }
        }

        public string BasePath
        {
            get => m_basePath;
            set
            {
                if (value == m_basePath) return;
                m_basePath = value;
                OnPropertyChanged();
            }
        }

        public int MaxBackups
        {
            get => m_maxBackups;
            set
            {
                if (value == m_maxBackups) return;
                m_maxBackups = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults go into the fields rather than the properties, so no change notification fires
        /// and HasChanges stays false. ExplicitLanguage is left null.
        /// </summary>
        public AppConfig()
        {
            m_applicationTitle = "SCCM Manager (C)";
            m_server = "<Your SCCM Manager Server>";
            m_serverPath = "/sccm";
            m_serverEnableSsl = true;

            m_clientExecutable = "SccmManager.exe";
            m_clientConfigFile = "SccmManager.exe.config";
            m_clientZipFile = "sccm_client.zip";
            m_errorScreenTimeoutSeconds = 10;

            m_basePath = "sccm";
            m_maxBackups = 5;

            FileName = "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // For example, setting Server to "x" raises PropertyChanged("Server") and then sets
            // HasChanges to true, which raises PropertyChanged("HasChanges"). That second call
            // skips this line, so the chain ends.
            if (!propertyName.Equals(nameof(HasChanges))) HasChanges = true;
        }

        /// <summary>
        /// Writes every property not marked YamlIgnore. It neither clears HasChanges nor records
        /// the filename in FileName.
        /// </summary>
        public void Save(string filename)
            => Serializer.SerializeYaml(this, filename);

        /// <summary>
        /// Builds a new instance from the YAML file. FileName is not set here, so it keeps the
        /// empty default from the constructor.
        /// </summary>
        public static AppConfig Load(string filename) => Serializer.DeserializeYaml<AppConfig>(filename);

        /// <summary>
        /// An empty string, so any place that shows the object as text shows nothing.
        /// </summary>
        public override string ToString() => "";
    }
}
