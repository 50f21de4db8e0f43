using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SccmManager.ClientLoader
{
	/// <summary>
	/// The client file in <see cref="Directories.Application"/>
	/// </summary>
	public class ClientHelper
	{
		private readonly Directories m_directories;
		private readonly string      m_clientFile;

		private string ClientPath => Path.Combine(m_directories.Application, m_clientFile);

		/// <summary>
		/// Gets the file version of the installed client, or null when it is absent
		/// </summary>
		public Version InstalledVersion
		{
			get
			{
				if (!File.Exists(ClientPath))
					return null;
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(ClientPath);
				return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			}
		}

		public ClientHelper(Directories directories, string clientFile)
		{
			m_directories = directories;
			m_clientFile  = clientFile;
		}

		/// <summary>
		/// Loads the client file and creates its first type that is a <typeparamref name="T"/>
		/// </summary>
		public T LoadClient<T>()
		{
			Type type = Assembly.LoadFrom(ClientPath).GetTypes().First(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);
			return (T)Activator.CreateInstance(type);
		}

		/// <summary>
		/// Starts the client file as a process
		/// </summary>
		public void StartClientExecutable(string parameters)
		{
			Process.Start(new ProcessStartInfo(ClientPath, parameters) { WorkingDirectory = m_directories.Application, UseShellExecute = false });
		}
	}
}
