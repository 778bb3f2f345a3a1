/*
 * Fills a blank database with two loggers and a comment, then exports the LCF report through
 * CSVExport for both loggers over two days and compares the text line by line. The tests vary the
 * column options and the thread culture. The expected lines show one row per logger and day,
 * loggers in serial order, the first field unquoted and the rest in double quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Xunit;

namespace MicroPhocus.Tests.Reports
{
    /// <summary>
    /// The LCF report's CSV export (what DataViewModel.ExportCSV writes) for two loggers over two
    /// days.
    /// </summary>
    public class ExportTests : ReportDatabase
    {
        /// <summary>
        /// Two consecutive days; the report range runs from the start of Day1 to the last second of
        /// Day2.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2024, 3, 4);
        private static readonly DateTime Day2 = new DateTime(2024, 3, 5);

        public ExportTests()
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                // The double quotes in the address come out as single quotes in the CSV, so they
                // cannot end a quoted field early.
                var a = new Logger { serial = 0x1A, address = "Main \"A\" Rd" };
                a.Epoches.Add(NewEpoch(Day1.AddHours(2), 2, 30));
                // On Day1 two epochs share the lowest lcf, 1, and the expected row keeps the one
                // with cnv 35, not 40.
                a.Epoches.Add(NewEpoch(Day1.AddHours(3), 1, 40));
                a.Epoches.Add(NewEpoch(Day1.AddHours(4), 1, 35));
                a.Epoches.Add(NewEpoch(Day2.AddHours(2), 3, 50));
                var b = new Logger { serial = 0x2B };
                b.Epoches.Add(NewEpoch(Day1.AddHours(2), 4, 60));
                // One day after Day2 and so outside the range, which leaves logger 2B with a Day1
                // row only.
                b.Epoches.Add(NewEpoch(Day2.AddDays(1).AddHours(2), 1, 10));
                db.Loggers.Add(a);
                db.Loggers.Add(b);
                // Dated on Day2, so it fills the comment field of 1A's Day2 row only.
                db.Comments.Add(new Comment { logger_serial = 0x1A, timestamp = Day2, comment_text = "valve" });
                db.SaveChanges();
            }
        }

        private static string Export(bool serial, bool gps, bool address, bool note)
        {
            // Listed as 2B before 1A, yet the expected output starts with 1A, so rows are ordered
            // by serial and not by this list.
            var loggers = new List<LoggerViewModel> { new LoggerViewModel { Serial = 0x2B }, new LoggerViewModel { Serial = 0x1A } };
            var csv = new CSVExport(loggers, serial, gps, address, note);
            // The report's range ends at 23:59:59 of its last day.
            return Encoding.Unicode.GetString(csv.CreateBinaryCSV(Day1, Day2.Add(new TimeSpan(23, 59, 59))));
        }

        [Fact]
        public void CsvHoldsEachLoggersQuietestReadingPerDayInSerialOrder()
        {
            // Formatted with the current culture, as the export writes them; NewEpoch gives every
            // epoch these coordinates.
            string lat = 51.5f.ToString(), lon = (-0.25f).ToString();
            string expected = string.Join(Environment.NewLine,
                $"{Resources.sSerial},\"{Resources.sLatitude}\",\"{Resources.sLongitude}\",\"{Resources.sDate}\",\"{Resources.sLCF}\",\"{Resources.sCNV}\",\"{Resources.sAddress}\",\"{Resources.sComments}\"",
                $"1A,\"{lat}\",\"{lon}\",\"{Day1.ToShortDateString()}\",\"1\",\"35\",\"Main 'A' Rd\",\"\"",
                $"1A,\"{lat}\",\"{lon}\",\"{Day2.ToShortDateString()}\",\"3\",\"50\",\"Main 'A' Rd\",\"valve\"",
                $"2B,\"{lat}\",\"{lon}\",\"{Day1.ToShortDateString()}\",\"4\",\"60\",\"\",\"\"",
                "");
            Assert.Equal(expected, Export(true, true, true, true));
        }

        [Fact]
        public void CsvColumnsFollowTheChosenOptions()
        {
            string expected = string.Join(Environment.NewLine,
                $"{Resources.sDate},\"{Resources.sLCF}\",\"{Resources.sCNV}\",\"{Resources.sAddress}\"",
                $"{Day1.ToShortDateString()},\"1\",\"35\",\"Main 'A' Rd\"",
                $"{Day2.ToShortDateString()},\"3\",\"50\",\"Main 'A' Rd\"",
                $"{Day1.ToShortDateString()},\"4\",\"60\",\"\"",
                "");
            // Only the address flag is set, so the serial, coordinate and comment columns drop out
            // and Date becomes the first, unquoted field.
            Assert.Equal(expected, Export(false, false, true, false));
        }

        [Fact]
        public void CsvKeepsACommaDecimalLatitudeInOneFieldWithoutSerial()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The German culture writes a comma as the decimal separator, which would split the
            // field if it were not quoted.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                string[] lines = Export(false, true, false, false).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal($"\"51,5\",\"-0,25\",\"{Day1.ToShortDateString()}\",\"1\",\"35\"", lines[1]);
            }
            finally
            {
                // The thread culture persists after the test, so it is put back even when the
                // assertion fails.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
