/*
 * A log entry with a type and message, stamped with the local time when it is created.
 */
using System;

namespace SccmManager.Loader.Model.Setup
{
    public class LogItem
    {
        public LogType Type { get; set; }

        public DateTime DateTime { get; set; }

        public string Message { get; set; }

        public LogItem()
        {
            DateTime = DateTime.Now;
        }
    }
}
