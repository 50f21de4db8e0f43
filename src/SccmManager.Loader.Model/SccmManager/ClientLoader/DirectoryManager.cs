using System;
using System.IO;

namespace SccmManager.ClientLoader
{
	/// <summary>
	/// The loader's folders and the server's URLs
	/// </summary>
	public class DirectoryManager
	{
		/// <summary>
		/// Gets the folders under the base path
		/// </summary>
		public Directories Directories { get; }

		/// <summary>
		/// Gets the URLs of the server
		/// </summary>
		public ServerUrls ServerUrls { get; }

		private DirectoryManager(Directories directories, ServerUrls serverUrls)
		{
			Directories = directories;
			ServerUrls  = serverUrls;
		}

		/// <summary>
		/// Creates the folders under local application data and <paramref name="basePath"/> (an absolute path stands as it is)
		/// </summary>
		public static DirectoryManager CreateNew(string server, string serverPath, bool enableSsl, string basePath)
		{
			var directories = new Directories(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), basePath));
			foreach (string directory in new[] { directories.Application, directories.Backup, directories.Temp, directories.UserData, directories.Logging })
			{
				Directory.CreateDirectory(directory);
			}

			return new DirectoryManager(directories, new ServerUrls($"{(enableSsl ? "https" : "http")}://{server}{serverPath}"));
		}
	}

	/// <summary>
	/// The loader's folders
	/// </summary>
	public class Directories
	{
		public string Application { get; }
		public string Backup      { get; }
		public string Temp        { get; }
		public string UserData    { get; }
		public string Logging     { get; }

		public Directories(string root)
		{
			Application = Path.Combine(root, nameof(Application));
			Backup      = Path.Combine(root, nameof(Backup));
			Temp        = Path.Combine(root, nameof(Temp));
			UserData    = Path.Combine(root, nameof(UserData));
			Logging     = Path.Combine(root, nameof(Logging));
		}
	}

	/// <summary>
	/// The server's URLs
	/// </summary>
	public class ServerUrls
	{
		/// <summary>
		/// Gets the base URL of the client files
		/// </summary>
		public string Client { get; }

		public ServerUrls(string client)
		{
			Client = client;
		}
	}
}
