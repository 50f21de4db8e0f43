using System;

namespace SccmManager.Loader.Model
{
	public class UpdateProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the value of progressPercentage
		/// </summary>
		public decimal ProgressPercentage { get; internal set; }

		/// <summary>
		/// Gets the value of message
		/// </summary>
		public string Message { get; internal set; }

		/// <summary>
		/// Percentage is stored without a range check; internal setters let only this assembly
		/// change values afterwards.
		/// </summary>
		public UpdateProgressEventArgs(decimal progressPercentage, string message)
		{
			ProgressPercentage = progressPercentage;
			Message            = message;
		}
	}
}
