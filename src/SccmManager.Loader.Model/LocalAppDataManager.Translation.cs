/*
 * Texts that LocalAppDataManager builds its update status and error messages from. They are kept
 * as public constants of that partial class, so its other parts and its callers share one spelling
 * of each.
 */
namespace SccmManager.Loader.Model
{
	public partial class LocalAppDataManager
	{
		// Each key is its own default text; #0 marks the value that the caller puts in.
		public const string TranslationKeyForClientConfigSerializationError = "The client configuration #0 could not be read.";
		/// <summary>
		/// This key and the first one hold #0, so a caller must fill in a value before showing the
		/// text. The keys below have no slot and can be shown as they are.
		/// </summary>
		public const string TranslationKeyForApplicationFileCopySpeed       = "Downloading the client (#0 MB/s)...";
		public const string TranslationKeyForClientRunning                  = "The client is running. Please close it and try again.";
		public const string TranslationKeyForClientFileDownloadProgress     = "Saving the downloaded client...";
		public const string TranslationKeyForClientFileRollback             = "Backing up the installed client...";
		public const string TranslationKeyForClientFileUpdate               = "Updating the client...";
		public const string TranslationKeyForClientFileCheck                = "Checking the client backup...";
		public const string TranslationKeyForClientFileDeletion             = "Deleting the client files...";
		public const string TranslationKeyForClientFileExtraction           = "Extracting the client files...";
	}
}
