using System;
using System.IO;

namespace RPCWebOpener
{
    /// <summary>
    /// The launcher's log, RPCAppLauncherLogFile.txt in the CalvaBex folder of the common application data folder.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// IniFile also places relative file names in this folder.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CalvaBex");
        private static readonly object _lockObject = new object();

        public static void WriteErrorLog(string message)
        {
            // Any failure is swallowed, so logging never throws to its caller; the lock serializes
            // writers only within this process.
            try
            {
                lock (_lockObject)
                {
                    Directory.CreateDirectory(DataFolder);
                    File.AppendAllText(Path.Combine(DataFolder, "RPCAppLauncherLogFile.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " : " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
