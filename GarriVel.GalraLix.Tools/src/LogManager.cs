/*
 * Appends timestamped lines to a log file in the temp folder, but only after EnableLog has been
 * called. The file name is built from Initialize's name on every write, so renaming redirects the
 * next line. A lock serialises writes within this process. Each line holds local time to
 * milliseconds, level, source and message.
 */
using System;
using System.IO;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Log of the lighting programs, written only once enabled (the controller's /logging switch)
    /// to "&lt;name&gt;.log" in the user's temporary folder.
    /// </summary>
    public static class LogManager
    {
        private static readonly object syncObject = new object();
        private static string logName = "Cyberel GalraLix";
        private static bool enabled;

        public static string LogFileName
        {
            get { return Path.Combine(Path.GetTempPath(), logName + ".log"); }
        }

        public static void Initialize(string name)
        {
            logName = name;
        }

        public static void EnableLog()
        {
            enabled = true;
        }

        public static void DisableLog()
        {
            enabled = false;
        }

        public static void Log(LogLevel level, string source, string message)
        {
            if (!enabled)
                return;
            lock (syncObject)
            {
                // Each call opens, appends and closes the file; an I/O failure throws to the
                // caller after the lock is released.
                File.AppendAllText(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}",
                    DateTime.Now, level, source, message, Environment.NewLine));
            }
        }

        public static void LogException(Exception ex)
        {
            // The source is the name of the method that threw, or "Exception" when that is
            // unknown. ex.ToString() adds the type, message and stack trace.
            Log(LogLevel.Error, ex.TargetSite == null ? "Exception" : ex.TargetSite.Name, ex.ToString());
        }
    }
}
