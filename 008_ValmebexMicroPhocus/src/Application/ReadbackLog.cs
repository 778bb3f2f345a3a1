/*
 * Appends each readback message to ReadbackLog.txt in the current database folder, one locked
 * append at a time.
 */
using System;
using System.IO;
using GeneralSettings;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// Appends what each logger's readback reported to ReadbackLog.txt in the data folder.
    /// </summary>
    public static class ReadbackLog
    {
        /// <summary>
        /// Serializes appends from concurrent readbacks so entries do not interleave.
        /// </summary>
        private static readonly object m_Lock = new object();

        public static void LogMessage(string title, string text)
        {
            try
            {
                lock (m_Lock)
                {
                    // The format uses {2} twice, so title and text each end with a newline; the
                    // time is local.
                    File.AppendAllText(Path.Combine(LocationSettings.GetCurrentPhocusDBPath(), "ReadbackLog.txt"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}{2}", DateTime.Now, title, Environment.NewLine, text));
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
