/*
 * Integration tests of LocalAppDataManager against ClientServer. The constructor packs this test
 * assembly as Client.dll into client.zip under <root>/server/client. It also writes a client.yml
 * there with the assembly's file version, then serves <root>/server. NewManager builds a
 * DirectoryManager for <root>/local that points at the server's /client path, then initializes it,
 * which reads the server config. Updates and rollbacks finish asynchronously through
 * UpdateCompleted, so RunToCompletion subscribes, starts the job and waits. One test starts sleep,
 * another starts chmod and a shell script.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using SccmManager.ClientLoader;
using smcTeam.Helpers.LanguageTranslation;
using Xunit;

namespace SccmManager.Loader.Model.Tests
{
	/// <summary>
	/// The client that the tests' server hands out: LoadClient creates it
	/// </summary>
	public class ClientEntryForTests
	{
	}

	public sealed class LocalAppDataManagerTests : IDisposable
	{
		private const string ConfigFile = "client.yml";
		private const string ZipFile    = "client.zip";
		private const string ClientFile = "Client.dll";

		private readonly string       m_root;
		private readonly ClientServer m_server;
		/// <summary>
		/// The zip carries this same assembly, so once an update has run, the installed version
		/// equals the server version.
		/// </summary>
		private readonly Version      m_clientVersion = new Version(FileVersionInfo.GetVersionInfo(typeof(ClientEntryForTests).Assembly.Location).FileVersion);

		public LocalAppDataManagerTests()
		{
			m_root = Path.Combine(Path.GetTempPath(), "loader-" + Guid.NewGuid());
			string serverFolder = Path.Combine(m_root, "server", "client");
			string package      = Path.Combine(m_root, "package");
			Directory.CreateDirectory(serverFolder);
			Directory.CreateDirectory(package);
			File.Copy(typeof(ClientEntryForTests).Assembly.Location, Path.Combine(package, ClientFile));
			// The class name is fully qualified because the ZipFile constant hides
			// System.IO.Compression.ZipFile here.
			System.IO.Compression.ZipFile.CreateFromDirectory(package, Path.Combine(serverFolder, ZipFile));
			// null writes no force update date.
			WriteServerConfig(null);
			// The server starts only after its files are in place.
			m_server = new ClientServer(Path.Combine(m_root, "server"));
		}

		public void Dispose()
		{
			m_server.Dispose();
			Directory.Delete(m_root, true);
		}

		private string ServerFile(string name) => Path.Combine(m_root, "server", "client", name);

		private void WriteServerConfig(DateTime? forceUpdateDate)
			=> File.WriteAllText(ServerFile(ConfigFile), new ClientConfig { VersionString = m_clientVersion.ToString(), ForceUpdateDate = forceUpdateDate }.Serialize());

		private LocalAppDataManager NewManager(string clientFile = ClientFile, int maxBackups = 5)
		{
			DirectoryManager directoryManager = DirectoryManager.CreateNew(m_server.Host, "/client", false, Path.Combine(m_root, "local"));
			var manager = new LocalAppDataManager(directoryManager, m_server.Host, ZipFile, clientFile, maxBackups);
			manager.Initialize(ConfigFile, new LanguageTranslater());
			return manager;
		}

		/// <summary>
		/// Runs an update or a rollback and waits for UpdateCompleted; gives its exception
		/// </summary>
		private static Exception RunToCompletion(LocalAppDataManager manager, Action<LocalAppDataManager> job)
		{
			Exception exception = null;
			using (var completed = new ManualResetEventSlim())
			{
				EventHandler<UpdateCompletedEventArgs> handler = (sender, e) =>
				{
					// A null exception marks success, so callers assert Null for a good run and
					// NotNull for a failed one.
					exception = e.Exception;
					completed.Set();
				};
				manager.UpdateCompleted += handler;
				job(manager);
				// Waiting at most 30 seconds makes a missing event fail the test instead of
				// hanging it.
				Assert.True(completed.Wait(TimeSpan.FromSeconds(30)), "UpdateCompleted was not raised");
				// Unsubscribing keeps a later job on the same manager from setting the disposed
				// event.
				manager.UpdateCompleted -= handler;
			}

			return exception;
		}

		[Fact]
		public void InitializeReadsTheServerConfig()
		{
			LocalAppDataManager manager = NewManager();

			Assert.Equal(m_clientVersion, manager.ServerClientVersion);
			Assert.NotNull(manager.ClientConfig);
			// Nothing is installed yet, so the installed version is null and the client counts as
			// out of date.
			Assert.Null(manager.InstalledClientVersion);
			Assert.True(manager.VersionOutOfDate);

			File.WriteAllText(ServerFile(ConfigFile), "VersionString: broken");
			// A config that cannot be read makes Initialize throw an Exception whose message names
			// the file.
			var exception = Assert.Throws<Exception>(() => NewManager());
			Assert.Contains(ConfigFile, exception.Message);
		}

		[Fact]
		public void UpdateClientInstallsTheServerVersionWithABackup()
		{
			LocalAppDataManager manager = NewManager();
			var messages = new List<string>();
			manager.UpdateProgressChanged += (sender, e) => messages.Add(e.Message);
			bool lockedAtCompletion = true;
			// This runs inside the completion, so it records whether update.lock was still there
			// at that moment.
			manager.UpdateCompleted += (sender, e) => lockedAtCompletion = File.Exists(Path.Combine(manager.Directories.Application, "update.lock"));

			Assert.Null(RunToCompletion(manager, m => m.UpdateClient(false)));
			Assert.False(lockedAtCompletion);

			Assert.Equal(m_clientVersion, manager.InstalledClientVersion);
			Assert.False(manager.VersionOutOfDate);
			Assert.Contains(LocalAppDataManager.TranslationKeyForClientFileUpdate, messages);
			Assert.False(File.Exists(Path.Combine(manager.Directories.Application, "update.lock")));
			Assert.True(File.Exists(Path.Combine(manager.Directories.UserData, ConfigFile)));
			// The backup taken before the first install, with no client present, is filed under
			// 0-0-0-0.
			Assert.True(File.Exists(Path.Combine(manager.Directories.Backup, "0-0-0-0", ZipFile)));

			// up to date: nothing happens
			messages.Clear();
			manager.UpdateClient(false);
			Thread.Sleep(500);
			// A current client starts no update, so no progress message arrives within half a
			// second.
			Assert.Empty(messages);
			// A fresh manager reads the installed version from disk and also finds it current.
			Assert.False(NewManager().VersionOutOfDate);
		}

		[Fact]
		public void UpdateClientReportsAMissingZip()
		{
			File.Delete(ServerFile(ZipFile));
			LocalAppDataManager manager = NewManager();

			Assert.NotNull(RunToCompletion(manager, m => m.UpdateClient(false)));
			// A failed download leaves nothing installed.
			Assert.Null(manager.InstalledClientVersion);
		}

		[Fact]
		public void ForcedUpdateKeepsMaxBackupsAndRollbackRestoresTheNewest()
		{
			Assert.Null(RunToCompletion(NewManager(), m => m.UpdateClient(false)));

			// a new force update date on the server puts an up-to-date client out of date
			WriteServerConfig(new DateTime(2026, 12, 1, 8, 30, 0));
			LocalAppDataManager manager = NewManager(maxBackups: 2);
			Assert.True(manager.VersionOutOfDate);
			// The marker sits in the application folder before the forced update, so it ends up in
			// the backup that update takes.
			File.WriteAllText(Path.Combine(manager.Directories.Application, "marker.txt"), "before the forced update");
			Assert.Null(RunToCompletion(manager, m => m.UpdateClient(false)));
			Assert.False(NewManager().VersionOutOfDate);

			// forced by the caller; the oldest backup goes
			Assert.Null(RunToCompletion(NewManager(maxBackups: 2), m => m.UpdateClient(true)));
			// Three installs with maxBackups 2 leave two backup folders, and the oldest, 0-0-0-0,
			// is pruned.
			Assert.Equal(2, Directory.GetDirectories(manager.Directories.Backup).Length);
			Assert.False(Directory.Exists(Path.Combine(manager.Directories.Backup, "0-0-0-0")));

			// the newest backup was made before the second forced update, without the marker
			File.WriteAllText(Path.Combine(manager.Directories.Application, "marker.txt"), "after");
			Assert.Null(RunToCompletion(manager, m => m.Rollback()));
			// The marker written afterwards is gone, so a rollback replaces the application folder
			// rather than merging into it.
			Assert.False(File.Exists(Path.Combine(manager.Directories.Application, "marker.txt")));
			Assert.Equal(m_clientVersion, manager.InstalledClientVersion);
		}

		[Fact]
		public void RollbackReportsABackupWithoutZip()
		{
			LocalAppDataManager manager = NewManager();
			// A backup folder with no client.zip must make the rollback fail.
			Directory.CreateDirectory(Path.Combine(manager.Directories.Backup, "1-0-0-0"));

			Exception exception = RunToCompletion(manager, m => m.Rollback());

			Assert.Contains("corrupted", exception.Message);
		}

		[Fact]
		public void UpdateAndRollbackRefuseWhileTheClientRuns()
		{
			// With sleep.dll as the client file, the running sleep process counts as the client,
			// and both calls throw at once rather than through UpdateCompleted.
			LocalAppDataManager manager = NewManager("sleep.dll");
			using (Process client = Process.Start("sleep", "30"))
			{
				try
				{
					Assert.Equal("sleep.dll", Assert.Throws<ProcessRunningException>(() => manager.UpdateClient(true)).ProcessName);
					Assert.Throws<ProcessRunningException>(() => manager.Rollback());
				}
				finally
				{
					// Killing in finally keeps sleep from outliving a failed assert.
					client.Kill();
				}
			}
		}

		[Fact]
		public void LoadClientAndStartClientExecutableRunTheInstalledClient()
		{
			LocalAppDataManager manager = NewManager();
			Assert.Null(RunToCompletion(manager, m => m.UpdateClient(false)));
			// LoadClient creates an instance of the type from the installed Client.dll.
			Assert.IsType<ClientEntryForTests>(manager.LoadClient<ClientEntryForTests>());

			LocalAppDataManager scriptManager = NewManager("client.sh");
			string script = Path.Combine(scriptManager.Directories.Application, "client.sh");
			// The script writes its arguments to started.txt in its working folder, which the test
			// expects to be the application folder.
			File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > started.txt\n");
			Process.Start("chmod", "+x " + script).WaitForExit();

			scriptManager.StartClientExecutable("-user test");

			string started = Path.Combine(scriptManager.Directories.Application, "started.txt");
			// Polls up to 50 times at 100 ms, five seconds in all, because the process starts
			// without being awaited.
			for (int i = 0; i < 50 && !File.Exists(started); i++)
				Thread.Sleep(100);
			Assert.Equal("-user test", File.ReadAllText(started).Trim());
		}
	}
}
