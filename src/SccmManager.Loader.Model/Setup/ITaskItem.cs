/*
 * Contract for a setup task that can be enabled, run, reset and written to, exposing its
 * configuration and log entries.
 */
using System.Collections.Generic;

namespace SccmManager.Loader.Model.Setup
{
    public interface ITaskItem
    {
        bool IsEnabled { get; set; }
        bool IsReadOnly { get; set; }
        string Name { get; set; }
        string StatusDescription { get; set; }
        string Status { get; set; }
        ClientSetupConfiguration Configuration { get; }
        IEnumerable<LogItem> Logging { get; }
        bool Run();
        /// <summary>
        /// Without a type argument, the message is logged as Info.
        /// </summary>
        void WriteLog(string message, LogType type = LogType.Info);
        void Reset();
    }
}
