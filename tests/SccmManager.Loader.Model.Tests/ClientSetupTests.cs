/*
 * Integration tests of ClientSetup. Each test gets its own root folder holding an SCCM
 * installation and an applicationHost.config with one Default Web Site. The installation has a
 * Client folder, where this test assembly stands as roundhouse.console.exe, and a ccmsetup folder
 * with client.yml at version 1.0.0.0. ServerManager finds the config through
 * APPLICATIONHOST_CONFIG. RunSetup writes a ClientSetupConfiguration to YAML, reads it back,
 * starts the setup and returns it. Each test then checks the tasks' statuses by name and the files
 * the setup left.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using SccmManager.Loader.Model.Setup;
using smcTeam.Helpers;
using Xunit;

namespace SccmManager.Loader.Model.Tests
{
	/// <summary>
	/// ClientSetup always works in &lt;temp&gt;/qls, so these tests never run side by side
	/// </summary>
	[Collection(nameof(ClientSetupTests))]
	public sealed class ClientSetupTests : IDisposable
	{
		/// <summary>
		/// Status texts that the setup's tasks report on success and on failure; the asserts
		/// compare them verbatim.
		/// </summary>
		private const string Succeeded = "Erfolgreich abgeschlossen";
		private const string Failed    = "Beendet mit Fehler";
		/// <summary>
		/// The DatabaseServer value "old" lets the update test see it replaced with the configured
		/// Server.
		/// </summary>
		private const string ServerXml = "<Options><DataPluginson><DataPlugin name='Microsoft SQL Server Datenbank'><Settings><DatabaseServer><string>old</string></DatabaseServer></Settings></DataPlugin></DataPluginson></Options>";

		private readonly string m_root;
		private readonly string m_installationPath;
		private readonly string m_applicationHostConfig;
		/// <summary>
		/// The test assembly serves as the client executable because it carries a file version the
		/// setup can read.
		/// </summary>
		private readonly string m_clientExe = typeof(ClientSetupTests).Assembly.Location;

		public ClientSetupTests()
		{
			// on Linux /dev/shm is another volume than the temp folder, as an installation path on another drive
			m_root                  = Path.Combine(Directory.Exists("/dev/shm") ? "/dev/shm" : Path.GetTempPath(), "setup-" + Guid.NewGuid());
			m_installationPath      = Path.Combine(m_root, "SCCM");
			m_applicationHostConfig = Path.Combine(m_root, "applicationHost.config");
			Directory.CreateDirectory(Path.Combine(m_installationPath, "Client"));
			Directory.CreateDirectory(Path.Combine(m_installationPath, "ccmsetup"));
			File.Copy(m_clientExe, Path.Combine(m_installationPath, "Client", "roundhouse.console.exe"));
			File.WriteAllText(Path.Combine(m_installationPath, "ccmsetup", "client.yml"), new ClientConfig { VersionString = "1.0.0.0" }.Serialize());
			// The site starts with a root and a /ClientApp application and with no location
			// sections, so no mime map exists yet.
			WriteApplicationHostConfig("<application path='/' /><application path='/ClientApp' />", "");
			// This is set after the file exists so that every ServerManager opened during the test
			// loads this file.
			Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", m_applicationHostConfig);
		}

		public void Dispose()
		{
			// Cleared so that a later test cannot open a config file from a deleted root.
			Environment.SetEnvironmentVariable("APPLICATIONHOST_CONFIG", null);
			Directory.Delete(m_root, true);
		}

		/// <summary>
		/// Applications go inside the site element, and locations go at the configuration root,
		/// where GetWebConfiguration looks for them.
		/// </summary>
		private void WriteApplicationHostConfig(string applications, string locations)
			=> File.WriteAllText(m_applicationHostConfig,
			                     $"<configuration><system.applicationHost><sites><site name='Default Web Site' id='1'>{applications}</site></sites></system.applicationHost>{locations}</configuration>");

		/// <summary>
		/// Reads the configuration from a YAML file and runs the setup, as App does
		/// </summary>
		private ClientSetup RunSetup(string iisApplicationPath = "/ClientApp", string clientUpdateFile = null, Action<ClientSetup> prepare = null)
		{
			var configuration = new ClientSetupConfiguration
			{
				InstallationPath        = m_installationPath,
				ClientDirectory         = "Client",
				ClientDownloadDirectory = "ccmsetup",
				ClientConfigFilename    = "client.yml",
				IISApplicationPath      = iisApplicationPath,
				Server                  = "server.example"
			};
			string fileName = Path.Combine(m_root, "ClientSetupConfiguration.yml");
			Serializer.SerializeYaml(configuration, fileName);
			configuration = Serializer.DeserializeYaml<ClientSetupConfiguration>(fileName);
			// ClientUpdateFile is set after the round trip, so this run uses it whether or not the
			// YAML keeps it.
			configuration.ClientUpdateFile = clientUpdateFile;

			var setup = new ClientSetup(configuration, new Logging(m_root, "ClientSetup"));
			// Runs before Start so that a test can disable a task first.
			prepare?.Invoke(setup);
			setup.Start();
			return setup;
		}

		/// <summary>
		/// Single throws when no task, or more than one task, has the name, so a renamed task fails
		/// the test.
		/// </summary>
		private static ITaskItem Task(ClientSetup setup, string name) => setup.Tasks.Single(task => task.Name == name);

		private string[] MimeMaps()
		{
			var document = new XmlDocument();
			document.Load(m_applicationHostConfig);
			// Each map becomes "extension mimeType"; the array is empty when the ClientApp
			// location or its staticContent is missing.
			return document.SelectNodes("//location[@path='Default Web Site/ClientApp']/system.webServer/staticContent/mimeMap").Cast<XmlElement>()
			               .Select(map => map.GetAttribute("fileExtension") + " " + map.GetAttribute("mimeType")).ToArray();
		}

		private static string[] ZipEntries(string zipFile)
		{
			using (ZipArchive archive = ZipFile.OpenRead(zipFile))
				return archive.Entries.Select(entry => entry.FullName).ToArray();
		}

		[Fact]
		public void StartPublishesTheClientFolderAndItsVersion()
		{
			// a leftover temp folder would make packing the client fail
			string tempPath = Path.Combine(Path.GetTempPath(), "qls");
			Directory.CreateDirectory(tempPath);
			File.WriteAllText(Path.Combine(tempPath, "Client.zip"), "left over");

			ClientSetup setup = RunSetup();

			Assert.Equal(Succeeded, Task(setup, "Starte Setup").Status);
			// The zip holds the Client folder's content with no parent folder.
			Assert.Equal(new[] { "roundhouse.console.exe" }, ZipEntries(Path.Combine(m_installationPath, "ccmsetup", "Client.zip")));
			var config = Serializer.DeserializeYaml<ClientConfig>(Path.Combine(m_installationPath, "ccmsetup", "client.yml"));
			Assert.Equal(FileVersionInfo.GetVersionInfo(m_clientExe).FileVersion, config.VersionString);
			Assert.Equal(Succeeded, Task(setup, "Aktualisiere MimeType").Status);
			// With no map present, the setup adds .yml as text/yaml under the ClientApp location.
			Assert.Equal(new[] { ".yml text/yaml" }, MimeMaps());
			Assert.Equal(Succeeded, Task(setup, "Beende Setup").Status);
			// Finishing the setup removes the qls temp folder, the leftover file included.
			Assert.False(Directory.Exists(tempPath));
		}

		[Fact]
		public void StartInstallsAnUpdatePackageWithABackupOfTheOldClient()
		{
			string package = Path.Combine(m_root, "package");
			Directory.CreateDirectory(package);
			File.WriteAllText(Path.Combine(package, "Server.xml"), ServerXml);
			File.Copy(m_clientExe, Path.Combine(package, "roundhouse.console.exe"));
			string updateFile = Path.Combine(m_root, "ccmsetup.zip");
			ZipFile.CreateFromDirectory(package, updateFile);

			RunSetup(clientUpdateFile: updateFile);
			// The second run installs the same package again, which needs a second backup folder.
			RunSetup(clientUpdateFile: updateFile);

			var serverXml = new XmlDocument();
			serverXml.Load(Path.Combine(m_installationPath, "Client", "Server.xml"));
			// The setup writes the configured Server into the package's Server.xml in place of
			// "old".
			Assert.Equal("server.example", serverXml.SelectSingleNode("//DatabaseServer/string").InnerText);
			Assert.Contains("Server.xml", ZipEntries(Path.Combine(m_installationPath, "ccmsetup", "Client.zip")));
			// the second update of the same version is backed up beside the first
			string[] backups = Directory.GetDirectories(Path.Combine(m_installationPath, "Roundhouse-Version")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
			Assert.Equal(2, backups.Length);
			// The first backup takes the bare name; the second, finding that folder present, gets
			// a suffix after an underscore.
			Assert.Equal("2-1-0-0", backups[0]);
			Assert.StartsWith("2-1-0-0_", backups[1]);
			// The first backup holds the Client.zip from before the update, so it lacks the
			// package's Server.xml.
			Assert.Equal(new[] { "roundhouse.console.exe" }, ZipEntries(Path.Combine(m_installationPath, "Roundhouse-Version", backups[0], "Client.zip")));
			Assert.True(File.Exists(Path.Combine(m_installationPath, "Roundhouse-Version", backups[1], "Client.zip")));
		}

		[Fact]
		public void MimeTypeTaskKeepsAnExistingMapAndFindsTheApplicationWithOrWithoutSlash()
		{
			WriteApplicationHostConfig("<application path='/ClientApp' />",
			                           "<location path='Default Web Site/ClientApp'><system.webServer><staticContent><mimeMap fileExtension='.YML' mimeType='application/x-yaml' /></staticContent></system.webServer></location>");

			// The path is given without its leading slash, yet it must still match the application
			// "/ClientApp".
			ClientSetup setup = RunSetup("ClientApp");

			Assert.Equal(Succeeded, Task(setup, "Aktualisiere MimeType").Status);
			// The existing upper-case .YML map stays as it is and no .yml map is added, so the
			// extension check ignores case.
			Assert.Equal(new[] { ".YML application/x-yaml" }, MimeMaps());
		}

		[Fact]
		public void MimeTypeTaskFailsWithoutTheApplicationAndTheRestRunsOn()
		{
			WriteApplicationHostConfig("<application path='/' />", "");
			// With ccmsetup deleted, the setup must create the download folder itself.
			Directory.Delete(Path.Combine(m_installationPath, "ccmsetup"), true);

			// Disabling the client update before Start means no Client.zip gets packed.
			ClientSetup setup = RunSetup(prepare: s => Task(s, "Aktualisiere Client").IsEnabled = false);

			ITaskItem mimeType = Task(setup, "Aktualisiere MimeType");
			Assert.Equal(Failed, mimeType.Status);
			Assert.Equal("IIS-Anwendung /ClientApp nicht gefunden", mimeType.Logging.Last().Message);
			// A task disabled before Start reports "Nicht verwendet" rather than running.
			Assert.Equal("Nicht verwendet", Task(setup, "Aktualisiere Client").Status);
			Assert.False(File.Exists(Path.Combine(m_installationPath, "ccmsetup", "Client.zip")));
			Assert.Equal(Succeeded, Task(setup, "Beende Setup").Status);
			Assert.Empty(MimeMaps());
			// The failed mime type task stops neither folder creation nor the final task, and the
			// log in the root records the folder step.
			Assert.True(Directory.Exists(Path.Combine(m_installationPath, "ccmsetup")));
			Assert.Contains("Erstelle Ordner für Download", File.ReadAllText(Path.Combine(m_root, "ClientSetup.log")));
		}
	}
}
