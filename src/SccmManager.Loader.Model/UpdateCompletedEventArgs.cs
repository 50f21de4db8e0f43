using System;

namespace SccmManager.Loader.Model
{
	public class UpdateCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the value of ex
		/// </summary>
		public Exception Exception { get; }

		/// <summary>
		/// Defaults to null, so Exception stays null when no failure is passed.
		/// </summary>
		public UpdateCompletedEventArgs(Exception ex = null)
		{
			Exception = ex;
		}
	}
}
