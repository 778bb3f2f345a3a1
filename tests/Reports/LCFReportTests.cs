/*
 * Seeds two loggers and opens the LCF report through DataViewModel, then checks its day table, its
 * group filter and its refresh after an address or comment is saved elsewhere. Logger 1A has four
 * epochs over two days, the last with low battery and a sound file, plus one comment. Logger 2B is
 * in group North and has one epoch with a histogram. Further tests cover the serial cell opening
 * the CNV chart, threshold regrading and the HTML export. The shell is made after the data, so the
 * serial cell's command has a shell to navigate. Dispose deletes only the cell images this test
 * made.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using Xunit;

namespace MicroPhocus.Tests.Reports
{
    /// <summary>
    /// The LCF report as the main menu opens it (DataViewModel with the shell answering the
    /// selected group), its group filter, its serial cell opening the CNV chart, and the chart's
    /// threshold update and reset, its row buttons acting on their own row's logger and its
    /// refresh after a saved comment or address. Runs under Mono with the WPF stand-ins beside the tests.
    /// </summary>
    public class LCFReportTests : ReportDatabase
    {
        /// <summary>
        /// Day2 is the latest epoch's day, from which the table's day columns count back.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2024, 3, 4);
        private static readonly DateTime Day2 = new DateTime(2024, 3, 5);
        private static readonly string[] ImageFiles = { "Speaker.png", "Note.png", "Grey.png" };
        /// <summary>
        /// Only images missing before the test are listed, so Dispose deletes nothing that was
        /// there already.
        /// </summary>
        private readonly List<string> m_NewImages;
        private readonly ShellViewModel m_Shell;

        /// <summary>
        /// A shell view with no synchronization context and a Close that does nothing.
        /// </summary>
        private class Window : IShellView
        {
            public SynchronizationContext Context { get { return null; } }
            public void Close() { }
        }

        public LCFReportTests()
        {
            // The report writes its cell images once into the program's resources folder.
            string resources = GeneralSettings.LocationSettings.GetPhocusResourcesPath();
            m_NewImages = ImageFiles.Select(f => Path.Combine(resources, f)).Where(f => !File.Exists(f)).ToList();

            using (var db = DbAdapter.GetNewAdapter())
            {
                var a = new Logger { serial = 0x1A, address = "1 Main Rd" };
                // The arguments are time, LCF and CNV; Day1's lowest LCF is 1, held by two epochs,
                // and the cell shows CNV 35.
                a.Epoches.Add(NewEpoch(Day1.AddHours(2), 2, 30));
                a.Epoches.Add(NewEpoch(Day1.AddHours(3), 1, 40));
                a.Epoches.Add(NewEpoch(Day1.AddHours(4), 1, 35));
                var last = NewEpoch(Day2.AddHours(2), 3, 50);
                // A battery of 5 percent makes 1A's serial cell show low battery.
                last.battery_percent_remaining = 5;
                last.sound_file = Path.Combine(m_Folder, "epoch.wav");
                // A 44-byte file is enough for the Day2 cell to report a sound.
                File.WriteAllBytes(last.sound_file, new byte[44]);
                a.Epoches.Add(last);
                var b = new Logger { serial = 0x2B };
                var e = NewEpoch(Day1.AddHours(2), 4, 60);
                e.outlier_thresh = 0;
                // TH2 of 25 becomes the chart's starting threshold.
                e.TH2 = 25;
                var bins = new int[100];
                // The two bins hold all 900 counts of the epoch; bin 30's 500 is over half, which
                // the threshold test relies on.
                bins[10] = 400;
                bins[30] = 500;
                e.Histograms.Add(new Histogram { timestamp = Day1.AddHours(2), ListOfBins = bins });
                b.Epoches.Add(e);
                db.Loggers.Add(a);
                db.Loggers.Add(b);
                var group = new BatchDetail { description = "North" };
                // Only 2B is in group North, so filtering on it leaves one row.
                group.Loggers.Add(b);
                db.BatchDetails.Add(group);
                db.Comments.Add(new Comment { logger_serial = 0x1A, timestamp = Day1, comment_text = "Hiss" });
                db.SaveChanges();
            }
            m_Shell = new ShellViewModel(new Window());
        }

        public override void Dispose()
        {
            // A selected group of -1 is posted so a group chosen here doesn't carry over through
            // the mediator into later tests.
            Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
            foreach (var file in m_NewImages)
                File.Delete(file);
            base.Dispose();
        }

        private static DataRow Row(DataTable table, string serial)
        {
            // Rows are found by the serial cell's hex DisplayName; Single fails on a missing or
            // doubled serial.
            return table.Rows.Cast<DataRow>().Single(r => ((DataTableSerialCellModel)r[0]).DisplayName == serial);
        }

        private static object Cell(DataTable table, DataRow row, DateTime day)
        {
            // Day columns are captioned "dd MM yyyy", so the caption picks the cell.
            return row[table.Columns.Cast<DataColumn>().Single(c => c.Caption == day.ToString("dd MM yyyy"))];
        }

        [Fact]
        public void TableShowsEachDaysLowestLcfAndTheGroupFilterNarrowsIt()
        {
            var report = new DataViewModel(null, "");
            DataTable table = report.LoggerCollection;

            // 21 days back from the latest epoch's day, one column each, after serial and address.
            Assert.Equal(2 + 22, table.Columns.Count);
            Assert.Equal(2, table.Rows.Count);
            var a = Row(table, "1A");
            // The last epoch's 5 percent battery marks the row.
            Assert.True(((DataTableSerialCellModel)a[0]).LowBattery);
            // The address cell and the selected cell read the row's serial as the first cell's text.
            Assert.Equal("1A", a[0].ToString());
            Assert.Equal("1 Main Rd", ((AddressDisplay)a[1]).Address);
            var cell = (CNVDisplay)Cell(table, a, Day1);
            Assert.Equal(1, cell.LCF);
            Assert.Equal(35, cell.CNV);
            var withSound = (CNVDisplay)Cell(table, a, Day2);
            Assert.Equal(3, withSound.LCF);
            Assert.True(withSound.HasSound);
            Assert.False(cell.HasSound);
            // 2B has no Day2 epoch, so its cell holds DBNull.
            Assert.Equal(DBNull.Value, Cell(table, Row(table, "2B"), Day2));
            Assert.Equal(1, report.TotalPages);

            report.SelectedGroup = "North";
            report.UpdateCommand.Execute(null);
            // The filter may finish after Execute returns, so the row count is polled for up to
            // 200 × 50 ms, ten seconds.
            for (int i = 0; i < 200 && report.LoggerCollection.Rows.Count != 1; i++)
                Thread.Sleep(50);
            Assert.Equal("2B", ((DataTableSerialCellModel)Assert.Single(report.LoggerCollection.Rows.Cast<DataRow>())[0]).DisplayName);
        }

        [Fact]
        public void AddressSavedByItsCellShowsAfterUpdate()
        {
            var report = new DataViewModel(null, "");
            // As the address cell saves it, through an adapter of its own.
            using (var db = DbAdapter.GetNewAdapter())
            {
                db.Loggers.Find(0x1AL).address = "2 Hill St";
                db.SaveChanges();
            }
            var updated = new ManualResetEventSlim();
            // IsBusy turning false marks the end of the update.
            report.PropertyChanged += (s, e) => { if (e.PropertyName == "IsBusy" && !report.IsBusy) updated.Set(); };
            report.UpdateCommand.Execute(null);
            Assert.True(updated.Wait(TimeSpan.FromSeconds(10)), "the update did not end");
            Assert.Equal("2 Hill St", ((AddressDisplay)Row(report.LoggerCollection, "1A")[1]).Address);
        }

        [Fact]
        public void UpdateFiltersTheTableOnTheThreadThatClickedIt()
        {
            var report = new DataViewModel(null, "");
            var threads = new List<int>();
            report.SelectedGroup = "North";
            report.PropertyChanged += (s, e) => { if (e.PropertyName == "IsBusy") threads.Add(Thread.CurrentThread.ManagedThreadId); };
            report.UpdateCommand.Execute(null);
            int self = Thread.CurrentThread.ManagedThreadId;
            // IsBusy changes twice, both on the calling thread, so the update ran before Execute
            // returned.
            Assert.Equal(new[] { self, self }, threads);
            Assert.Single(report.LoggerCollection.Rows.Cast<DataRow>());
        }

        [Fact]
        public void SerialCellOpensTheChartWhoseThresholdUpdateAndResetRegradeTheEpochs()
        {
            var report = new DataViewModel(null, "");
            var serialCell = (DataTableSerialCellModel)Row(report.LoggerCollection, "2B")[0];
            serialCell.Command.Execute(null);
            var chart = Assert.IsType<CNVChartViewModel>(m_Shell.CurrentPage);
            Assert.Equal(25, chart.CNVThreshold);
            Assert.NotNull(chart.CNVChartPlot);

            // 500 of the 900 seconds are at 30 dB: none reach 40 dB, more than half reach 25 dB.
            chart.CNVThreshold = 40;
            chart.UpdateThreshold.Command.Execute(null);
            using (var db = DbAdapter.GetNewAdapter())
            {
                var logger = db.Loggers.Find(0x2BL);
                Assert.Equal(40, logger.custom_threshold);
                // At 40 no second of the epoch reaches the threshold, and the regraded LCF is 1.
                Assert.Equal(1, logger.Epoches.Single().lcf);
            }

            chart.ResetThreshold.Command.Execute(null);
            using (var db = DbAdapter.GetNewAdapter())
            {
                var logger = db.Loggers.Find(0x2BL);
                Assert.Null(logger.custom_threshold);
                // Reset clears the custom threshold and grades again at 25, where 500 of 900
                // seconds reach it, giving LCF 3.
                Assert.Equal(3, logger.Epoches.Single().lcf);
            }
            Assert.Equal(25, chart.CNVThreshold);
        }

        [Fact]
        public void SerialCellAndNoteButtonActOnTheirOwnRowsLogger()
        {
            var report = new DataViewModel(null, "");
            var row = Row(report.LoggerCollection, "1A");
            ((DataTableSerialCellModel)row[0]).Command.Execute(null);
            // The chart's display names 1A, the clicked row's logger.
            Assert.StartsWith(Resources.sLogger + ": 1A ", Assert.IsType<CNVChartViewModel>(m_Shell.CurrentPage).LoggerSerielDisplay);

            // The note is saved before the comment window opens; that window needs WPF, which Mono
            // lacks.
            Assert.IsType<TypeLoadException>(Record.Exception(() => ((CNVDisplay)Cell(report.LoggerCollection, row, Day2)).NoteButton.Command.Execute(null)));
            using (var db = DbAdapter.GetNewAdapter())
                Assert.Equal(0x1AL, db.Comments.Single(c => c.timestamp == Day2).logger_serial);
        }

        [Fact]
        public void CommentSavedByTheCommentWindowShowsOnTheOpenReport()
        {
            var report = new DataViewModel(null, "");
            using (var db = DbAdapter.GetNewAdapter())
            {
                db.Comments.Single().comment_text = "Hiss by the valve";
                db.SaveChanges();
            }
            // This message makes the open report reread comments without an update.
            Mediator.PostMessage(MessageKeys.UpdateCommentToolTip);
            var cell = (CNVDisplay)Cell(report.LoggerCollection, Row(report.LoggerCollection, "1A"), Day1);
            Assert.Equal("Hiss by the valve", cell.CommentText);
        }

        [Fact]
        public void HtmlExportTableHoldsTheGroupDaysAndLcfClasses()
        {
            var report = new DataViewModel(null, "");
            var days = new List<string> { Day1.ToShortDateString(), Day2.ToShortDateString() };
            // Per logger, the CNV strings and the LCF numbers for each day, with the addresses
            // last.
            string html = report.CreateHtmlFile(new List<string> { "1A", "2B" }, days,
                new[] { new List<string> { "35", "50" }, new List<string> { "60", "-" } },
                new[] { new List<int> { 1, 3 }, new List<int> { 4, 0 } }, report.SelectedGroup,
                new List<string> { "1 Main Rd", " " });

            // The heading joins the first and last day with the all-loggers label, since no group
            // is selected.
            Assert.Contains("<h1>" + days[0] + "  -  " + days[1] + "  - " + Resources.sAllLoggers + "</h1>", html);
            // Day headers show the first five characters of the day string.
            Assert.Contains("<th>" + days[1].Substring(0, 5) + "</th>", html);
            // The address cell has class LCF0, and each value cell takes its day's LCF class.
            Assert.Contains(" <td class =\"LoggerDataCell LCF0\">1 Main Rd</td>\r\n <td class =\"LoggerDataCell LCF1\">35</td>\r\n <td class =\"LoggerDataCell LCF3\">50</td>", html);
            // The "-" with LCF 0 marks a day without data.
            Assert.Contains(" <td class =\"LoggerDataCell LCF4\">60</td>\r\n <td class =\"LoggerDataCell LCF0\">-</td>", html);
        }

        [Fact]
        public void ChartForARangeWithoutEpochsOpensEmpty()
        {
            var chart = new CNVChartViewModel(null, "2B", Day2.AddDays(5), Day2.AddDays(6));
            // A range with no epochs still builds the chart, with one column series and no items.
            Assert.Empty(chart.CNVChartPlot.Series.OfType<OxyPlot.Series.ColumnSeries>().Single().Items);
        }
    }
}
