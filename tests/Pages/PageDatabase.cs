using System;
using System.Data.SQLite;
using System.IO;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// A blank database in a temporary data folder for one test, removed afterwards.
    /// </summary>
    public class PageDatabase : IDisposable
    {
        protected readonly string m_Folder;

        public PageDatabase()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "mppages-" + Guid.NewGuid().ToString("N"));
            DbAdapter.SetDataPath(m_Folder);
        }

        /// <summary>
        /// Stores loggers by serial and, with a name, a group holding them.
        /// </summary>
        protected static void AddLoggers(string group, params long[] serials)
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                BatchDetail batch = group == null ? null : db.BatchDetails.Add(new BatchDetail { description = group });
                foreach (long serial in serials)
                {
                    var logger = db.Loggers.Add(new Logger { serial = serial });
                    batch?.Loggers.Add(logger);
                }
                db.SaveChanges();
            }
        }

        public virtual void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }
    }
}
