/*
 * A plain data holder that pairs a backup's creation time with its version.
 */
using System;

namespace SccmManager.Loader.Model
{
    public class BackupItem
    {
        public DateTime Created { get; set; }
        public Version Version { get; set; }
    }
}
