using System;

namespace SccmManager.Loader.Model
{
	public class ProcessRunningException : Exception
	{
		public string ProcessName { get; }
	}
}
