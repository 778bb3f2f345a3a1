/*
 * Gives each report test its own empty data folder, points DbAdapter at it and deletes it on
 * Dispose. NewEpoch builds epochs with fixed coordinates that the tests compare against.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace MicroPhocus.Tests.Reports
{
    /// <summary>
    /// A blank database in a temporary data folder, and the epochs the report tests put in it.
    /// </summary>
    public abstract class ReportDatabase : IDisposable
    {
        protected readonly string m_Folder;

        protected ReportDatabase()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "mpreport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            DbAdapter.SetDataPath(m_Folder);
        }

        public virtual void Dispose()
        {
            // Pooled SQLite connections and objects not yet finalized can keep the database file
            // open and make the folder delete fail, so they are released first.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        protected static Epoch NewEpoch(DateTime start, long lcf, long cnv)
        {
            return new Epoch { start_date_time = start, lcf = lcf, cnv = cnv, config_guid = 0, latitude = 51.5f, longitude = -0.25f };
        }
    }
}
