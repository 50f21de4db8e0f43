// Stand-in for the smcTeam.Helpers library of the program's maker, which can't be had:
// only the members that the program calls.
using System;
using System.IO;

namespace smcTeam.Helpers
{
	/// <summary>
	/// An object that tracks whether it was edited since it was last saved
	/// </summary>
	public interface IHasChanges
	{
		bool HasChanges { get; set; }
	}

	/// <summary>
	/// Writes log events
	/// </summary>
	public interface ILogging
	{
		void LogEvent(string sender, string message, int type);
	}

	/// <summary>
	/// Appends timestamped lines to the file name + ".log" in a directory (empty: the working folder)
	/// </summary>
	public class Logging : ILogging
	{
		private readonly string m_fileName;

		public Logging(string directory, string name)
		{
			m_fileName = Path.Combine(directory ?? string.Empty, name + ".log");
		}

		public void LogEvent(string sender, string message, int type)
		{
			lock (this)
			{
				File.AppendAllText(m_fileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{type}\t{sender}\t{message}{Environment.NewLine}");
			}
		}
	}

	public static class DirectoryHelper
	{
		/// <summary>
		/// Gets the folder of the running program
		/// </summary>
		public static string GetCurrentDirectory(bool withTrailingSeparator = false)
		{
			string directory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			return withTrailingSeparator ? directory + Path.DirectorySeparatorChar : directory;
		}
	}
}

namespace smcTeam.Helpers.LanguageTranslation
{
	public interface ILanguageTranslater
	{
		string Translate(string key);
	}

	/// <summary>
	/// No translations ship with this source: each key is its own default text and comes back unchanged
	/// </summary>
	public class LanguageTranslater : ILanguageTranslater
	{
		public string Translate(string key) => key;
	}
}
