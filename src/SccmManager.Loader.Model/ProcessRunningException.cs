/*
 * Signals a running client, with ProcessName holding the supplied file name.
 */
using System;

namespace SccmManager.Loader.Model
{
	public class ProcessRunningException : Exception
	{
		public string ProcessName { get; }

		public ProcessRunningException(string processName, string message) : base(message)
		{
			ProcessName = processName;
		}
	}
}
