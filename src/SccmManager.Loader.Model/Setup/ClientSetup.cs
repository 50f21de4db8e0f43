/*
 * Publishes a client package and its YAML configuration into a download folder by running an
 * ordered list of tasks. PreTasks sets the download and temp folders that later steps share.
 * UpdateClientFile builds Client.zip, either from the installed client or from an update package
 * whose server setting it rewrites after backing up the current client. UpdateClientConfig stamps
 * the client's file version into the config, the MIME task registers .yml in IIS, and PostTasks
 * removes the temp folder. Start runs the enabled tasks in sequence and records a status for each.
 * A failing task does not stop the tasks after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using FuncLib;
using SccmManager.ClientLoader;
using smcTeam.Helpers;

namespace SccmManager.Loader.Model.Setup {
  public class ClientSetup {
    private string m_clientDir;
    private string m_clientTempZipFile;
    /// <summary>
    /// Set by PreTasks and read by UpdateClientFile, BackupClient and PostTasks, so PreTasks has to
    /// run before them.
    /// </summary>
    private string m_tempPath;
    private string m_clientDownloadDir;
    private ITaskItem m_currentTask;
    private ILogging m_logging;

    #region Properties

    public event EventHandler<ITaskItem> CurrentTaskChanged;

    public ClientSetupConfiguration Configuration { get; }

    public List<ITaskItem> Tasks { get; }

    public ITaskItem CurrentTask {
      get => m_currentTask;
      protected set {
        m_currentTask = value;
        // Raised on every assignment, even when the same task is assigned again.
        CurrentTaskChanged?.Invoke(this, value);
      }
    }

    #endregion

    public ClientSetup(ClientSetupConfiguration configuration, ILogging logging) {
      m_logging = logging;

      // List order is run order: setup, client package, config, MIME type, cleanup.
      Tasks = new List<ITaskItem> {
                                    new ActionTaskItem("Starte Setup", configuration, PreTasks, Log) {IsReadOnly = true},
                                    new ActionTaskItem("Aktualisiere Client", configuration, UpdateClientFile, Log),
                                    new ActionTaskItem("Aktualisiere Konfiguration", configuration, UpdateClientConfig, Log),
                                    new AddMimeTypeTaskItem("Aktualisiere MimeType", ".yml", "text/yaml", configuration, Log),
                                    new ActionTaskItem("Beende Setup", configuration, PostTasks, Log) {IsReadOnly = true}
                                  };

      Configuration = configuration;
    }

    private void Log(object sender, LogItem e) {
      // The log entry is named after the method one frame up the stack, not after sender. The log
      // type is passed on as its integer value.
      string senderName = new StackTrace().GetFrame(1).GetMethod().Name;
      m_logging.LogEvent(senderName, e.Message, (int) e.Type);
    }

    private bool PreTasks(ITaskItem task) {
      m_clientDownloadDir = Path.Combine(task.Configuration.InstallationPath, task.Configuration.ClientDownloadDirectory ?? "");
      if (!Directory.Exists(m_clientDownloadDir)) {
        task.WriteLog("Erstelle Ordner für Download: " + m_clientDownloadDir, LogType.Info);
        Directory.CreateDirectory(m_clientDownloadDir);
      }
      // The fixed folder qls under the user's temp path is wiped and recreated. Leftover files
      // would make the later ZipFile calls throw, because they neither overwrite an existing
      // archive nor extract over existing files.
      m_tempPath = Path.Combine(Path.GetTempPath(), "qls");

      if (Directory.Exists(m_tempPath)) {
        task.WriteLog("Lösche vorhandenen temporären Ordner für Downloads: " + m_tempPath, LogType.Info);
        Directory.Delete(m_tempPath, true);
      }

      Directory.CreateDirectory(m_tempPath);
      return true;
    }

    private bool UpdateClientFile(ITaskItem task) {
      m_clientDir = Path.Combine(task.Configuration.InstallationPath, task.Configuration.ClientDirectory ?? "");

      m_clientTempZipFile = Path.Combine(m_tempPath, "Client.zip");
      var clientUpdateTempDir = Path.Combine(m_tempPath, "ClientUpdate");

      // A blank ClientUpdateFile means the installed client folder is republished as it is.
      if (string.IsNullOrWhiteSpace(task.Configuration.ClientUpdateFile)) {
        // komprimiere lokalen Ordner
        task.WriteLog("Update wird von lokalen Ordner geholt: " + m_clientDir, LogType.Info);

        ZipFile.CreateFromDirectory(m_clientDir, m_clientTempZipFile);
      }
      else {
        //temporodnre Updatedatei entpacken
        task.WriteLog("Entpacke zu Updatendes Paket in " + clientUpdateTempDir, LogType.Info);
        ZipFile.ExtractToDirectory(task.Configuration.ClientUpdateFile, clientUpdateTempDir);

        // modifiziere Serverliste im entpackten Order
        task.WriteLog("Setze ServerHistory in new Config auf " + task.Configuration.Server, LogType.Info);
        SetServerHistory(task.Configuration.Server, clientUpdateTempDir);

        //Ordner roundhouse archivieren, evtl. Historie behalten
        task.WriteLog("Backup roundhouse " + m_clientDir, LogType.Info);
        // The backup runs before the delete, so if it throws, the installed client folder is left
        // in place.
        BackupClient(task);

        // lokalen Ordner löschen
        task.WriteLog("Lösche vorhandenen Ordner " + m_clientDir, LogType.Info);
        Directory.Delete(m_clientDir, true);

        // update Ordner komprimieren
        task.WriteLog("Komprimiere Ordner " + clientUpdateTempDir, LogType.Info);
        ZipFile.CreateFromDirectory(clientUpdateTempDir, m_clientTempZipFile);

        //update Ordner in lokalen Ordner umbenennen
        task.WriteLog("Umbenennen Ordner " + m_clientDir, LogType.Info);
        // Unpacked from the new zip rather than moved, so the client folder may lie on another
        // volume than the temp folder.
        ZipFile.ExtractToDirectory(m_clientTempZipFile, m_clientDir);
      }

      // File.Move throws when the target exists, so any older Client.zip in the download folder is
      // removed first.
      var fileToMove = Path.Combine(m_clientDownloadDir, "Client.zip");
      //Zip Datei löschen wenns eine gibt
      if (File.Exists(fileToMove)) {
        task.WriteLog("Lösche Client.zip im Download-Ordner " + fileToMove, LogType.Info);
        File.Delete(fileToMove);
      }
      // neue Client.zip verschieben
      task.WriteLog("Verschiebe aktualisiertes Zip-File nach:" + fileToMove, LogType.Info);
      File.Move(m_clientTempZipFile, fileToMove);
      // Builtin Users get read and execute rights on the published zip.
      SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
      AddFileSecurity(fileToMove, usersSid, FileSystemRights.ReadAndExecute, AccessControlType.Allow);

      return true;
    }

    internal static void AddFileSecurity(string fileName, SecurityIdentifier identifier, FileSystemRights rights, AccessControlType controlType) {
      // Reads the file's current access rules, adds one rule, and writes the whole set back.
      var fSecurity = File.GetAccessControl(fileName);
      fSecurity.AddAccessRule(new FileSystemAccessRule(identifier, rights, controlType));
      File.SetAccessControl(fileName, fSecurity);
    }

    private void SetServerHistory(string serverName, string dir) {
      var configFileName = Path.Combine(dir, "Server.xml");

      string fileContent;

      using (var sr = new StreamReader(configFileName)) {
        fileContent = sr.ReadToEnd();
      }

      var xmlDoc = new XmlDocument();
      xmlDoc.LoadXml(fileContent);

      // Targets the first string element under DatabaseServer of the data plugin named for
      // Microsoft SQL Server in the package's Server.xml. The edited document is then saved over
      // the same file.
      var xPath = @"//Options/DataPluginson/DataPlugin[@name='Microsoft SQL Server Datenbank']/Settings/DatabaseServer/string[1]";
      FLibXML.XMLNodeModify(ref xmlDoc, xPath, serverName);

      xmlDoc.Save(configFileName);
    }

    private void BackupClient(ITaskItem task) {
      var tempFile = Path.Combine(m_tempPath, @"last.zip");
      var orgPath = Path.Combine(task.Configuration.InstallationPath, task.Configuration.ClientDirectory ?? "");
      var version = FileVersionInfo.GetVersionInfo(Path.Combine(orgPath, "roundhouse.console.exe"));
      var newFolder = version.FileVersion.Replace('.', '-');
      var root = Path.Combine(task.Configuration.InstallationPath, @"Roundhouse-Version");
      // A second backup of the same version gets a time suffix that is a valid folder name.
      if (Directory.Exists(Path.Combine(root, newFolder))) {
        newFolder = $"{newFolder}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
      }

      var newPath = Path.Combine(root, newFolder);

      task.WriteLog("1. tmpFile: " + tempFile, LogType.Info);
      task.WriteLog("2. actual config: " + orgPath, LogType.Info);
      task.WriteLog("3. version: " + version.FileVersion, LogType.Info);
      task.WriteLog("4. New Folder: " + newFolder, LogType.Info);
      task.WriteLog("5. path of history: " + root, LogType.Info);
      task.WriteLog("6. path of new client in history: " + newPath, LogType.Info);

      // A leftover last.zip is deleted because CreateFromDirectory will not overwrite it.
      if (File.Exists(tempFile)) File.Delete(tempFile);
      if (!Directory.Exists(newPath)) {
        // This also creates the Roundhouse-Version root if it is missing, so the directory listing
        // below cannot fail.
        Directory.CreateDirectory(newPath);

        var dirList = Directory.GetDirectories(root, "*", SearchOption.TopDirectoryOnly);

        // The count already includes the new folder. For example, four older backups plus the new
        // one make five, so the oldest by creation time is removed, leaving four.
        if (dirList.Length >= 5) {
          Directory.Delete(dirList.OrderBy(dir => new DirectoryInfo(dir).CreationTime).First(), true);
        }
        Directory.CreateDirectory(newPath);

        // The current client is zipped into temp first and then copied into its version folder,
        // replacing any Client.zip already there.
        ZipFile.CreateFromDirectory(orgPath, tempFile);
        File.Copy(tempFile, Path.Combine(newPath, "Client.zip"), true);
      }
    }

    private bool UpdateClientConfig(ITaskItem task) {
      // The short name is used only in the log message.
      var clientConfigName = Path.GetFileName(task.Configuration.ClientConfigFilename);

      // The file is written into the download folder where clients fetch it; ClientConfigFilename
      // must be relative, or Combine discards the earlier parts. A directory left unset is the
      // installation path itself, as in PreTasks.
      var clientConfigFile = Path.Combine(
                                          task.Configuration.InstallationPath,
                                          task.Configuration.ClientDownloadDirectory ?? "",
                                          task.Configuration.ClientConfigFilename);

      var clientVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(task.Configuration.InstallationPath, task.Configuration.ClientDirectory ?? "", "roundhouse.console.exe"));

      task.WriteLog($"Update Serverversion for {clientConfigName} to {clientVersionInfo.FileVersion}", LogType.Info);

      var config = Serializer.DeserializeYaml<ClientConfig>(clientConfigFile);

      // If the executable has no file version, FileVersion is null and the VersionString setter
      // throws; Start records that as a failure.
      config.VersionString = clientVersionInfo.FileVersion;

      Serializer.SerializeYaml(config, clientConfigFile);
      SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
      AddFileSecurity(clientConfigFile, usersSid, FileSystemRights.ReadAndExecute, AccessControlType.Allow);

      return true;
    }

    private bool PostTasks(ITaskItem task) {
      task.WriteLog("Lösche vorhandenen temporären Ordner für Downloads: " + m_tempPath, LogType.Info);
      // Uses the temp path set by PreTasks.
      Directory.Delete(m_tempPath, true);

      return true;
    }

    public void Start() {
      // Every task is reset before any of them runs.
      for (int i = 0, iL = Tasks.Count; i < iL; i++) {
        Tasks[i].Reset();
      }

      for (int i = 0, iL = Tasks.Count; i < iL; i++) {
        var task = Tasks[i];

        // Disabled tasks are skipped and only given a status.
        if (!task.IsEnabled) {
          task.Status = "Nicht verwendet";
        }
        else {
          var success = false;

          CurrentTask = task;
          task.Status = "Läuft...";

          try {
            success = task.Run();
          }
          catch (Exception e) {
            task.StatusDescription = e.Message;
            task.WriteLog(e.Message, LogType.Error);
          }

          if (success) {
            task.Status = "Erfolgreich abgeschlossen";
          }
          else {
            task.Status = "Beendet mit Fehler";
          }
        }
      }
    }
  }
}
