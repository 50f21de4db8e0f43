/*
 * Holds the client settings that are stored as YAML (version, forced update, maintenance mode and
 * texts, splash time) and tracks whether any of them changed. Each property setter reports through
 * OnPropertyChanged, which raises PropertyChanged and then sets HasChanges to true for any
 * property other than HasChanges itself. IgnoreChanges freezes HasChanges at its current value.
 * Serialize and Deserialize round-trip the object through YamlDotNet. Members marked YamlIgnore
 * are not written, so Version is rebuilt from VersionString when the object is loaded.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SccmManager.ClientLoader.Annotations;
using SccmManager.Loader.Model.Setup;
using smcTeam.Helpers;

namespace SccmManager.Loader.Model {
  public class ClientConfig : INotifyPropertyChanged, IConfigurationItem, IHasChanges {
    private string m_versionString;
    private bool m_forceUpdate;
    private DateTime? m_forceUpdateDate;
    private bool m_maintenanceMode;
    private string m_maintenanceText;
    private string m_infoText;
    private int m_splashScreenTimeSeconds;
    private Version m_version;
    private bool m_hasChanges;

    #region Properties

    /// <summary>
    ///   Gets or sets the name of the file.
    /// </summary>
    /// <value>
    ///   The name of the file.
    /// </value>
    [ReadOnly(true)]
    [YamlDotNet.Serialization.YamlIgnore]
    public string FileName { get; set; }

    /// <summary>
    /// While true, every assignment to HasChanges is ignored, including clearing it to false.
    /// </summary>
    [YamlDotNet.Serialization.YamlIgnore]
    public bool IgnoreChanges { get; set; }

    [YamlDotNet.Serialization.YamlIgnore]
    public bool HasChanges {
      get => m_hasChanges;
      set {
        if (IgnoreChanges) return;
        if (value == m_hasChanges) return;
        m_hasChanges = value;
        OnPropertyChanged();
      }
    }


    /// <summary>
    ///   Gets or sets the version string.
    /// </summary>
    /// <value>
    ///   The version string.
    /// </value>
    public string VersionString {
      get => m_versionString;
      set {
        m_versionString = value;
        Version = new Version(value);
        OnPropertyChanged();
      }
    }

    /// <summary>
    ///   Gets or sets the force update date.
    /// </summary>
    /// <value>
    ///   The force update date.
    /// </value>
    public DateTime? ForceUpdateDate {
      get => m_forceUpdateDate;
      set {
        if (Equals(value, m_forceUpdateDate)) return;
        m_forceUpdateDate = value;
        OnPropertyChanged();
      }
    }

    public bool MaintenanceMode {
      get => m_maintenanceMode;
      set {
        if (value == m_maintenanceMode) return;
        m_maintenanceMode = value;
        OnPropertyChanged();
      }
    }

    public string MaintenanceText {
      get => m_maintenanceText;
      set {
        if (value == m_maintenanceText) return;
        m_maintenanceText = value;
        OnPropertyChanged();
      }
    }

    public string InfoText {
      get => m_infoText;
      set {
        if (value == m_infoText) return;
        m_infoText = value;
        OnPropertyChanged();
      }
    }

    public int SplashScreenTimeSeconds {
      get => m_splashScreenTimeSeconds;
      set {
        if (value == m_splashScreenTimeSeconds) return;
        m_splashScreenTimeSeconds = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Not written to YAML; the VersionString setter is the only place that assigns it.
    /// </summary>
    [YamlDotNet.Serialization.YamlIgnore]
    public Version Version {
      get => m_version;
      private set {
        if (Equals(value, m_version)) return;
        m_version = value;
        OnPropertyChanged();
      }
    }

    #endregion

    public ClientConfig() {
      FileName = "client.yml";
      ForceUpdateDate = null;
      MaintenanceMode = false;
      // This default differs from the null field, so it raises a notification and a newly built
      // instance already reports HasChanges as true. InfoText's "" does the same. The false, null
      // and 0 assignments raise nothing because they equal the field defaults.
      MaintenanceText =
        "Sehr geehrte Anwender!\nDer Eclipse-Manager ist zur Zeit nicht verfügbar (Wartungsarbeiten).\nPer sofort ist er aber wieder einsatzbereit.\n\nSollten Sie spezielle Anforderungen/Fragen haben, wenden Sie sich an das Eclipse-Team. (eclipse-team@mail.example)\n\n Ihr Eclipse-Team";
      InfoText = "";
      SplashScreenTimeSeconds = 0;
    }

    public string Serialize() => new YamlDotNet.Serialization.Serializer().Serialize(this);

    public static ClientConfig Deserialize(string content) {
      try {
        var deserializer = new YamlDotNet.Serialization.Deserializer();

        return deserializer.Deserialize<ClientConfig>(content);
      }
      catch (Exception) {
        // Any parse or mapping failure, including a bad version string, is swallowed and returned
        // as null, so callers must check the result.
        return null;
      }
    }

    /// <summary>
    /// Returns the fixed name whatever FileName holds.
    /// </summary>
    public override string ToString() => "client.yml";

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

      // The name check keeps HasChanges' own notification from setting the flag again and
      // recursing.
      if (!propertyName.Equals(nameof(HasChanges))) { HasChanges = true; }
    }
  }
}
