/*
 * Keeps a locally installed client in step with the copy on a server. Initialize reads the local
 * and server YAML configs and must run first, since later steps use LanguageTranslater and the
 * server config. UpdateClient starts an asynchronous download of the client zip. The completion
 * handler saves the zip to the temp directory, backs up the application directory, clears it and
 * extracts the new package. Rollback restores the newest backup. Progress and results are reported
 * through UpdateProgressChanged and UpdateCompleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Flurl;
using SccmManager.ClientLoader;
using smcTeam.Helpers.LanguageTranslation;

namespace SccmManager.Loader.Model
{
	public partial class LocalAppDataManager
	{
		/// <summary>
		/// Gets all translation keys of the <see cref="LocalAppDataManager"/>
		/// </summary>
		public static string[] TranslationKeys
		{
			get
			{
				// Lists the keys this class passes to LanguageTranslater, so a caller can check
				// that a translation table provides them.
				return new []
				{
					TranslationKeyForClientConfigSerializationError,
					TranslationKeyForApplicationFileCopySpeed,
					TranslationKeyForClientRunning,
					TranslationKeyForClientFileDownloadProgress,
					TranslationKeyForClientFileRollback,
					TranslationKeyForClientFileUpdate,
					TranslationKeyForClientFileCheck,
					TranslationKeyForClientFileDeletion,
					TranslationKeyForClientFileExtraction,
				};
			}
		}

		/// <summary>
		/// Occurs when the update process is completed
		/// </summary>
		public event EventHandler<UpdateCompletedEventArgs> UpdateCompleted;

		/// <summary>
		/// Occurs when the update process has a new step
		/// </summary>
		public event EventHandler<UpdateProgressEventArgs> UpdateProgressChanged;

		private readonly WebClient              m_webClient;
		private readonly DirectoryManager       m_directoryManager;
		private readonly ClientHelper           m_clientHelper;
		private readonly string                 m_clientZipFile;
		private readonly Stopwatch              m_stopwatch;
		private readonly int                    m_maxBackups;
		/// <summary>
		/// Last measured download rate in MiB/s, formatted with two decimals.
		/// </summary>
		private          string                 m_downloadSpeed;
		private          string                 m_localConfigFile;
		private          Version                m_serverClientVersion;
		private          ClientConfig           m_serverConfig;
		private          ClientConfig           m_localConfig;
		/// <summary>
		/// One instance is reused for every progress report, so a handler that keeps the reference
		/// will see later values.
		/// </summary>
		private          UpdateProgressEventArgs m_updateProgressEventArgs;
		/// <summary>
		/// Set when the server's force date differs from the local one, or when an update is
		/// forced. Any value makes VersionOutOfDate true and adds a timestamp to the backup folder
		/// name.
		/// </summary>
		private          DateTime?               m_forceUpdateDate;

		private ILanguageTranslater languageTranslater;
		/// <summary>
		/// Sets or gets the value of languageTranslater
		/// </summary>
		public ILanguageTranslater LanguageTranslater
		{
			get => languageTranslater;
			set => languageTranslater = value;
		}

		/// <summary>
		/// Gets the value of <see cref="DirectoryManager.Directories"/>
		/// </summary>
		public Directories Directories => m_directoryManager.Directories;

		/// <summary>
		/// Gets the value of <see cref="DirectoryManager.ServerUrls"/>
		/// </summary>
		public ServerUrls ServerUrls => m_directoryManager.ServerUrls;

		private readonly string m_clientFile;
		/// <summary>
		/// Gets the value of m_clientFile
		/// </summary>
		public string ClientFile => m_clientFile;

		/// <summary>
		/// Gets whether the client file is an executable
		/// </summary>
		public bool IsExecutable => this.ClientFile.ToLower().EndsWith(".exe");

		/// <summary>
		/// Gets whether the version is out of date or not
		/// </summary>
		public bool VersionOutOfDate => m_forceUpdateDate.HasValue ||
		                                m_clientHelper.InstalledVersion == null ||
		                                m_clientHelper.InstalledVersion != ServerClientVersion ||
		                                CheckUpdateLock();

		/// <summary>
		/// Gets the value for the ClientConfig
		/// </summary>
		public ClientConfig ClientConfig => m_serverConfig;

		/// <summary>
		/// Gets the value of <see cref="ClientHelper.InstalledVersion"/>
		/// </summary>
		public Version InstalledClientVersion => m_clientHelper.InstalledVersion;

		/// <summary>
		/// Gets the value of <see cref="ClientConfig.Version"/>
		/// </summary>
		public Version ServerClientVersion
		{
			get
			{
				try
				{
					// m_serverConfig is null until Initialize has read the server config. Reading
					// it earlier throws, after the cached version is set to 0.0.0.0.
					m_serverClientVersion = m_serverConfig.Version;
					return m_serverClientVersion;
				}
				catch (Exception)
				{
					m_serverClientVersion = new Version("0.0.0.0");
					throw;
				}
			}
		}
		
		/// <summary>
		/// update.lock is created before the new package is extracted and deleted only after the
		/// local config is rewritten. While it exists, the client still counts as out of date.
		/// </summary>
		private bool CheckUpdateLock()
		{
			if (Directory.Exists(this.Directories.Application))
				return File.Exists(Path.Combine(this.Directories.Application, "update.lock"));
			return false;
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="directoryManager"></param>
		/// <param name="server"></param>
		/// <param name="clientZipFile"></param>
		/// <param name="clientFile"></param>
		/// <param name="maxBackups"></param>
		public LocalAppDataManager(DirectoryManager directoryManager, string server, string clientZipFile, string clientFile = "SCCMManager.Client.dll", int maxBackups = 5)
		{
			if (server.EndsWith("/"))
			{
				server = server.TrimEnd('/');
			}

			m_maxBackups    = maxBackups;
			m_clientZipFile = clientZipFile;
			m_clientFile    = clientFile;
			// Measures elapsed download time for the speed figure. UpdateClient starts it and the
			// completion handler resets it.
			m_stopwatch      = new Stopwatch();
			m_webClient      = new WebClient();
			// Sends the current Windows user's credentials to the server.
			m_webClient.Credentials           = CredentialCache.DefaultCredentials;

			// The completion handler performs the whole install, and the progress handler reports
			// download speed.
			m_webClient.DownloadDataCompleted    += WebClient_OnDownloadDataCompleted;
			m_webClient.DownloadProgressChanged  += OnDownloadProgressChanged;
			m_directoryManager                   =  directoryManager;
			// this.Directories reads m_directoryManager, so that field must already be assigned
			// here.
			m_clientHelper                       =  new ClientHelper(this.Directories, this.ClientFile);
		}

		/// <summary>
		/// Initializes the LocalAppDataManager
		/// </summary>
		/// <param name="clientConfigFile"></param>
		/// <param name="languageTranslater"></param>
		public void Initialize(string clientConfigFile, ILanguageTranslater languageTranslater)
		{
			
			// Path of the locally stored copy of the last installed server config.
			m_localConfigFile = Path.Combine(this.Directories.UserData, clientConfigFile);
			this.LanguageTranslater = languageTranslater;
			// A missing or unparseable local file falls back to an empty ClientConfig, so the
			// force-date comparison below always has a value to compare.
			if (File.Exists(m_localConfigFile) &&
			    ClientConfig.Deserialize(File.ReadAllText(m_localConfigFile)) is ClientConfig localConfig)
			{
				m_localConfig = localConfig;
			}
			else
			{
				m_localConfig = new ClientConfig();
			}

			// A fresh GUID in the query makes every request URL unique, so no cache can return an
			// old config.
			using (Stream stream = m_webClient.OpenRead(Url.Combine(this.ServerUrls.Client, $"{clientConfigFile}?nocache={Guid.NewGuid()}")))
			using (StreamReader reader = new StreamReader(stream))
			{
				var yamlString = reader.ReadToEnd();
				m_serverConfig = ClientConfig.Deserialize(yamlString);
				if (m_serverConfig == null)
				{
					// "#0" in the translated message is replaced by the config file name.
					throw new Exception(
						LanguageTranslater.Translate(TranslationKeyForClientConfigSerializationError).Replace("#0", clientConfigFile));
				}

				// Differing force dates mean a forced update. If the server has no date, the
				// current time is used.
				if (m_serverConfig.ForceUpdateDate != m_localConfig.ForceUpdateDate)
				{
					m_forceUpdateDate = m_serverConfig.ForceUpdateDate ?? DateTime.Now;
				}
			}
		}

		/// <summary>
		/// Raises UpdateProgressChanged with the message and percentage, which defaults to 0.
		/// </summary>
		private void UpdateProgress(string message, decimal percentage = 0)
		{
			if (m_updateProgressEventArgs == null)
			{
				m_updateProgressEventArgs = new UpdateProgressEventArgs(percentage, message);
			}
			else
			{
				m_updateProgressEventArgs.Message            = message;
				m_updateProgressEventArgs.ProgressPercentage = percentage;
			}

			UpdateProgressChanged?.Invoke(this, m_updateProgressEventArgs);
		}

		private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Average MiB per second since the stopwatch started. For example, 5,242,880 bytes
			// after 2 s gives 5 / 2 = 2.50.
			double speed = (e.BytesReceived / 1024d / 1024d) / m_stopwatch.Elapsed.TotalSeconds;
			m_downloadSpeed = $"{speed:0.00}";
			UpdateProgress(LanguageTranslater.Translate(TranslationKeyForApplicationFileCopySpeed).Replace("#0", m_downloadSpeed), e.ProgressPercentage);
		}

		/// <summary>
		/// Check if process is running
		/// </summary>
		/// <param name="processName"></param>
		public static bool CheckProcessRunning(string processName)
		{
			// Matches on the name without extension, as GetProcessesByName expects.
			Process[] processes = Process.GetProcessesByName(processName);
			if (processes.Any())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Updates the client to the latest version on the server
		/// </summary>
		/// <param name="force"></param>
		public void UpdateClient(bool force)
		{
			// Refuses to run while the client is active, because its files are about to be
			// replaced.
			if (CheckProcessRunning(Path.GetFileNameWithoutExtension(this.ClientFile)))
			{
				throw new ProcessRunningException(this.ClientFile, LanguageTranslater.Translate(TranslationKeyForClientRunning));
			}

			// An up-to-date client returns here without raising UpdateCompleted.
			if (!force && !VersionOutOfDate) return;
			if (force)
			{
				// Setting the date keeps VersionOutOfDate true and gives the backup folder a
				// timestamp.
				m_forceUpdateDate = DateTime.Now;
			}

			try
			{
				m_stopwatch.Start();
				// DownloadDataAsync returns at once. Download errors reach
				// WebClient_OnDownloadDataCompleted, so this catch only sees failures to start.
				// Without subscribers, the exception is rethrown.
				m_webClient.DownloadDataAsync(new Uri(Url.Combine(this.ServerUrls.Client, m_clientZipFile)));
			}
			catch(Exception ex)
			{
				if (UpdateCompleted != null)
				{
					UpdateCompleted.Invoke(this, new UpdateCompletedEventArgs(ex));
				}
				else
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// Reverts all changed files to latest backup    
		/// </summary>
		public void Rollback()
		{
			if (CheckProcessRunning(Path.GetFileNameWithoutExtension(this.ClientFile)))
			{
				throw new ProcessRunningException(this.ClientFile, LanguageTranslater.Translate(TranslationKeyForClientRunning));
			}

			try
			{
				UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileCheck));
				// Picks the newest backup folder by creation time. With no backup folders, First
				// throws, and that is reported like any other failure.
				string backupDir = Directory.GetDirectories(this.Directories.Backup, "*", SearchOption.TopDirectoryOnly)
				                            .OrderByDescending(dir => new DirectoryInfo(dir).CreationTime).First();
				string zipFile = Directory.GetFiles(backupDir, "*.zip").FirstOrDefault();
				if (string.IsNullOrWhiteSpace(zipFile))
					throw new Exception($"Client backup in {backupDir} is corrupted. Failed to restore!");
				UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileDeletion));
				// The application directory is emptied first, because ExtractToDirectory fails on
				// files that already exist.
				DeleteAllFilesAndDirs(this.Directories.Application);
				UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileExtraction));
				ZipFile.ExtractToDirectory(zipFile, this.Directories.Application);
				// A null exception tells subscribers the rollback succeeded.
				UpdateCompleted?.Invoke(this, new UpdateCompletedEventArgs(null));
			}
			catch (Exception ex)
			{
				if (UpdateCompleted != null)
				{
					UpdateCompleted.Invoke(this, new UpdateCompletedEventArgs(ex));
				}
				else
				{
					throw;
				}
			}
		}

		private void WebClient_OnDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
		{
			try
			{
				// Stops and zeroes the stopwatch so the next download measures from zero.
				m_stopwatch.Reset();
				if (e.Error != null)
				{
					// Rethrown into the catch below, so download errors reach UpdateCompleted.
					throw e.Error;
				}


				// Copies the downloaded bytes to the temp zip through ProgressStream. Its
				// ProgressChanged drives the (object, decimal) overload of UpdateProgress.
				using (Stream stream = new MemoryStream(e.Result))
				using (Stream fstream = new FileStream(Path.Combine(this.Directories.Temp, m_clientZipFile), FileMode.Create, FileAccess.Write))
				using (ProgressStream progressStream = new ProgressStream(stream))
				{
					progressStream.ProgressChanged += UpdateProgress;
					progressStream.CopyTo(fstream);
				}

				// The temp file is deleted first, because ZipFile.CreateFromDirectory fails if the
				// destination exists.
				var hashFile = Path.Combine(this.Directories.Temp, "SCCMManager.hash");
				if (File.Exists(hashFile))
				{
					File.Delete(hashFile);
				}

				string clientVer = m_clientHelper.InstalledVersion?.ToString().Replace('.', '-') ?? "0-0-0-0";
				if (clientVer != "0-0-0-0" && m_forceUpdateDate.HasValue)
				{
					clientVer = $"{clientVer}_{m_forceUpdateDate:yyyy-MM-dd_HH-mm-ss}";
				}

				// backup current version
				string backupDir = Path.Combine(this.Directories.Backup, clientVer);
				// If a folder with this name already exists, that earlier backup is kept and no
				// new one is made.
				if (!Directory.Exists(backupDir))
				{
					UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileRollback));
					string[] backups = Directory.GetDirectories(this.Directories.Backup, "*", SearchOption.TopDirectoryOnly);
					//delete oldest backup
					if (backups.Length >= m_maxBackups)
					{
						// With m_maxBackups at 5 and five folders present, the oldest by creation
						// time is removed, so the count stays at five after adding one.
						Directory.Delete(backups.OrderBy(dir => new DirectoryInfo(dir).CreationTime).First(), true);
					}

					Directory.CreateDirectory(backupDir);
					// Zips the application directory into the temp file, then copies it into the
					// backup folder under the client zip name.
					ZipFile.CreateFromDirectory(this.Directories.Application, hashFile);
					UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileRollback), 50);
					File.Copy(hashFile, Path.Combine(backupDir, m_clientZipFile), true);
					UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileRollback), 100);
					System.Threading.Thread.Sleep(1000);
				}

				
				DeleteAllFilesAndDirs(this.Directories.Application);
				UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileUpdate), 0);
				// The lock is created before extraction. If extraction fails, the lock stays and
				// the next check still reports the client as out of date.
				using (File.Create(Path.Combine(this.Directories.Application, "update.lock")))
				{
				}

				ZipFile.ExtractToDirectory(Path.Combine(this.Directories.Temp, m_clientZipFile), this.Directories.Application);

				// Temp files are removed only after a successful extraction.
				File.Delete(Path.Combine(this.Directories.Temp, m_clientZipFile));
				File.Delete(hashFile);

				// Saves the server config locally, so the next Initialize compares force dates
				// against it.
				File.WriteAllText(Path.Combine(this.Directories.UserData, m_localConfigFile), m_serverConfig.Serialize());

				if (File.Exists(Path.Combine(this.Directories.Application, "update.lock")))
				{
					File.Delete(Path.Combine(this.Directories.Application, "update.lock"));
				}

				UpdateCompleted?.Invoke(this, new UpdateCompletedEventArgs());
			}
			catch (Exception ex)
			{
				// Failures are only reported through UpdateCompleted and are never rethrown. With
				// no subscribers, they pass silently.
				UpdateCompleted?.Invoke(this, new UpdateCompletedEventArgs(ex));
			}
		}

		/// <summary>
		/// Deletes top-level files whose names do not match the case-insensitive pattern, or all
		/// files when the pattern is null. Then it recursively deletes every subdirectory, whatever
		/// the pattern.
		/// </summary>
		private void DeleteAllFilesAndDirs(string directory, string excludedFilesPattern = null)
		{
			DirectoryInfo dir = new DirectoryInfo(directory);
			foreach (FileInfo file in dir.EnumerateFiles())
			{
				if (excludedFilesPattern == null || !Regex.IsMatch(file.Name, excludedFilesPattern, RegexOptions.IgnoreCase))
				{
					file.Delete();
				}
			}

			foreach (DirectoryInfo subDir in dir.EnumerateDirectories())
			{
				subDir.Delete(true);
			}
		}

		/// <summary>
		/// Loads the SccmManager.Client executable with out blocking the calling thread
		/// </summary>
		/// <typeparam name="T">The type of the main class inside the executable</typeparam>
		/// <returns></returns>
		public T LoadClient<T>()
		{
			// Delegates to ClientHelper, built from the same Directories and ClientFile.
			return m_clientHelper.LoadClient<T>();
		}

		/// <summary>
		/// Restarts the client
		/// </summary>
		public void StartClientExecutable(string parameters = "")
		{
			// Passes the parameter string unchanged to ClientHelper.
			m_clientHelper.StartClientExecutable(parameters);
		}

		/// <summary>
		/// Reports the progress of copying the downloaded client package
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="percentage"></param>
		private void UpdateProgress(object sender, decimal percentage)
		{
			// Handler for ProgressStream.ProgressChanged that forwards the copy percentage with
			// the download-progress message.
			UpdateProgress(LanguageTranslater.Translate(TranslationKeyForClientFileDownloadProgress), percentage);
		}
	}
}
