/*
 * Seeds a fresh database in its own temporary data folder before each test: three loggers, a group
 * holding two of them, and four deployment records. It then checks the CSV report built from one
 * day's records. The constructor points DbAdapter at the folder before any adapter is opened, so
 * every test of this partial class, the PDF ones included, reads the same seeded data. Dispose
 * releases the SQLite connections and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Xunit;

namespace MicroPhocus.Tests.Map
{
    /// <summary>
    /// The map page's deployment report, as PDF and as CSV, for loggers and deployment records made
    /// in a database in a temporary data folder.
    /// </summary>
    public partial class DeploymentReportTests : IDisposable
    {
        /// <summary>
        /// The report day: records are matched by timestamp.Date against it, so hours added to it
        /// fall inside the day and AddDays(-1) falls outside it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 5, 14);
        private readonly string m_Folder;

        public DeploymentReportTests()
        {
            // The GUID in the name gives each test instance a folder of its own.
            m_Folder = Path.Combine(Path.GetTempPath(), "mpmap-" + Guid.NewGuid().ToString("N"));
            // This must come before GetNewAdapter so that the adapter below creates and seeds its
            // database in the new folder.
            DbAdapter.SetDataPath(m_Folder);
            using (var db = DbAdapter.GetNewAdapter())
            {
                var a = new Valmebex.MicroPhocus.MicroPhocusDatabase.Logger { serial = 0xA1 };
                var b = new Valmebex.MicroPhocus.MicroPhocusDatabase.Logger { serial = 0xB2 };
                var c = new Valmebex.MicroPhocus.MicroPhocusDatabase.Logger { serial = 0xC3 };
                db.Loggers.Add(a);
                db.Loggers.Add(b);
                db.Loggers.Add(c);
                // Only A1 and B2 are in group 7, so C3's record tests that the PDF report leaves
                // out loggers outside the group.
                db.BatchDetails.Add(new BatchDetail { batch_id = 7, description = "North", Loggers = new List<Valmebex.MicroPhocus.MicroPhocusDatabase.Logger> { a, b } });
                // B is deployed before A on the day; C is deployed that day but is not in the group;
                // A's record of the day before is not reported.
                db.DeploymentRecords.Add(new DeploymentRecord { id = 1, logger = 0xA1, timestamp = Day.AddHours(10), latitude = 50.5f, longitude = -1.25f, battery_remain = 90, temperature = 12 });
                db.DeploymentRecords.Add(new DeploymentRecord { id = 2, logger = 0xB2, timestamp = Day.AddHours(9), latitude = 51.5f, longitude = -2.5f, battery_remain = 80, temperature = 11 });
                db.DeploymentRecords.Add(new DeploymentRecord { id = 3, logger = 0xC3, timestamp = Day.AddHours(8), latitude = 52.5f, longitude = -3.5f, battery_remain = 70, temperature = 10 });
                // Record 4 belongs to the day before, so its 95% battery must not appear in the
                // report.
                db.DeploymentRecords.Add(new DeploymentRecord { id = 4, logger = 0xA1, timestamp = Day.AddDays(-1), latitude = 49.5f, longitude = -1.5f, battery_remain = 95, temperature = 13 });
                db.SaveChanges();
            }
        }

        public void Dispose()
        {
            // Pooled SQLite connections and unfinalized adapters can keep the database file open;
            // clearing the pools and running finalizers first lets the recursive delete remove the
            // folder.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void CsvHasTheSummaryLineAndOneRowPerRecordInTimeOrder()
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                // The records are filtered in memory after ToList; of the four seeded records,
                // this keeps ids 1 to 3.
                var records = db.DeploymentRecords.ToList().Where(r => r.timestamp.Date == Day).ToList();
                // Splitting on both newline forms and dropping empty entries keeps the line count
                // the same whichever line ending the CSV uses.
                string[] lines = new DeploymentReportCSV(records).CreateCSV().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                // Five lines: the summary, a second line this test does not inspect, and one row
                // for each of the three records.
                Assert.Equal(5, lines.Length);
                Assert.StartsWith(Valmebex.MicroPhocus.Properties.Resources.sNumberOfLoggers + ": 3,", lines[0]);
                // The span runs from the earliest record (C3 at hour 8) to the latest (A1 at hour
                // 10).
                Assert.Contains(Day.AddHours(8).ToLongTimeString() + " - " + Day.AddHours(10).ToLongTimeString(), lines[0]);
                // Rows follow the time of day (C3 at 8, B2 at 9, A1 at 10), not the record ids.
                Assert.StartsWith("C3,", lines[2]);
                Assert.StartsWith("B2,", lines[3]);
                // The float coordinates go through string.Format, so the expected decimal
                // separator follows the current culture, just as the report's does.
                Assert.Equal(string.Format("A1,\"{0}\",\"{1}/{2}\",\"90%\",\"12C\"", Day.AddHours(10).ToLongTimeString(), 50.5f, -1.25f), lines[4]);
            }
        }
    }
}
