using System;
using System.IO;
using Calvirel.BrabeLor.Common;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Writes the program's log, one file a day in the log directory. Logging never throws.
    /// </summary>
    public static class Trace
    {
        private const string LOGEXTENSION = ".log";
        private const int KEEPDAYS = 30;
        private static readonly object s_lock = new object();

        public static void Information(string message, params object[] args)
        {
            Write("Information", message, args);
        }

        public static void Warning(string message, params object[] args)
        {
            Write("Warning", message, args);
        }

        public static void Error(string message, params object[] args)
        {
            Write("Error", message, args);
        }

        public static void UnexpectedError(Exception e)
        {
            Write("UnexpectedError", "{0}", new object[] { e });
        }

        /// <summary>
        /// Deletes the log files older than KEEPDAYS days.
        /// </summary>
        public static void RemoveRedundantLogs()
        {
            try
            {
                foreach (string file in Directory.GetFiles(Constants.GetLogDirectory(), "*" + LOGEXTENSION))
                {
                    if (File.GetLastWriteTime(file) < DateTime.Now.AddDays(-KEEPDAYS))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A message with placeholders is formatted with its arguments; an exception that the
        /// message has no placeholder for is written after it.
        /// </summary>
        private static void Write(string level, string message, object[] args)
        {
            try
            {
                string text = message ?? string.Empty;
                if (args != null && args.Length > 0)
                {
                    if (text.Contains("{0}"))
                    {
                        text = string.Format(text, args);
                    }
                    else
                    {
                        text = text + " " + string.Join(" ", args);
                    }
                }
                string file = Path.Combine(Constants.GetLogDirectory(), DateTime.Now.ToString("yyyyMMdd") + LOGEXTENSION);
                lock (s_lock)
                {
                    File.AppendAllText(file, string.Format("{0:HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine));
                }
            }
            catch (Exception) { }
        }
    }
}
