/*
 * Adds a file-extension-to-MIME-type mapping to the staticContent section of an IIS application's
 * configuration, found by site name and Configuration.IISApplicationPath. Run uses ServerManager,
 * checks that the site and application exist, and commits only when it adds a new mapping.
 */
using System;
using System.Linq;
using Microsoft.Web.Administration;

namespace SccmManager.Loader.Model.Setup {
  public class AddMimeTypeTaskItem : TaskItemBase {
    private readonly string m_mimeType;
    private readonly string m_extension;
    private readonly string m_site;

    public string MimeType => m_mimeType;

    public string Extension => m_extension;

    public string Site => m_site;

    #region Konstruktoren

    public AddMimeTypeTaskItem(string name, string extension, string mimeType, ClientSetupConfiguration configuration, EventHandler<LogItem> log, string site = "Default Web Site") : base(name, configuration) {
      // For example, "yml" becomes ".yml", while ".yml" is kept as given.
      if (!extension.StartsWith(".")) {
        extension = extension.Insert(0, ".");
      }
      m_site = site;
      m_mimeType = mimeType;
      m_extension = extension;
      // The log handler is attached here rather than passed to the base constructor.
      Log += log;
    }

    #endregion

    public override bool Run() {
      using (var serverManager = new ServerManager()) {
        // Site names are compared case-insensitively, so "default web site" matches "Default Web
        // Site".
        var site = serverManager.Sites.FirstOrDefault(s => s.Name.ToLower() == Site.ToLower());

        // Fails when either the site or the application under it is absent; the application is
        // looked up as "/" plus the configured path, with or without its leading slash.
        if (site?.Applications["/" + Configuration.IISApplicationPath.TrimStart('/')] == null) {
          WriteLog($"IIS-Anwendung {Configuration.IISApplicationPath} nicht gefunden", LogType.Error);
          return false;
        }

        var configuration = serverManager.GetWebConfiguration(Site, Configuration.IISApplicationPath);
        var staticContentSection = configuration.GetSection("system.webServer/staticContent");
        var staticContentCollection = staticContentSection.GetCollection();

        // Each existing entry's fileExtension is lowercased before it is compared with Extension.
        var mimeTypeElement = staticContentCollection.FirstOrDefault(a => a.Attributes["fileExtension"].Value.ToString().ToLower() == Extension);

        // Only a missing extension is added and committed. An existing mapping is left as it is,
        // even if it has another MIME type, and Run still returns true.
        if (mimeTypeElement == null) {
          WriteLog($"MimeType nicht gefunden, erstelle neuen Eintrag. Für IISAnwendung = {Configuration.IISApplicationPath}", LogType.Info);
          mimeTypeElement = staticContentCollection.CreateElement("mimeMap");
          mimeTypeElement["fileExtension"] = Extension;
          mimeTypeElement["mimeType"] = MimeType;
          staticContentCollection.Add(mimeTypeElement);
          serverManager.CommitChanges();
        }
        else {
          WriteLog($"MimeType bereits vorhanden, für IISAnwendung = {Configuration.IISApplicationPath}", LogType.Info);
        }
      }
      return true;
    }
  }
}
