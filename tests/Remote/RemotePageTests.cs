/*
 * Exercises the remote page against the test service that RemoteServiceFixture runs. Each test
 * points the application at a new database folder, fills it through DbAdapter, and then drives
 * either RemoteViewModel commands or RemoteRoutine directly. Background jobs are awaited through
 * JobEnd, which has to be created before the command runs so the job's closing mediator message is
 * not missed. Results are checked in the database, in the page's messages, or by reading over HTTP
 * what the service stored. Dispose puts back the database path and the user settings files, so
 * later tests see the settings as they were before.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using GeneralSettings;
using Valmebex.Data;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.Foundation.TransferModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM.Messaging;
using MicroPhocus.Tests.Pages;
using Xunit;

namespace MicroPhocus.Tests.Remote
{
    /// <summary>
    /// The remote page's jobs through RemoteViewModel, ProgramRemoteViewModel and RemoteRoutine
    /// against the stand-in service.
    /// </summary>
    [Collection("Remote")]
    public class RemotePageTests : IDisposable
    {
        /// <summary>
        /// The range covers two whole days, from midnight of the first to 23:59 of the second, and
        /// MakeLogger places its epochs relative to From.
        /// </summary>
        private static readonly DateTime From = new DateTime(2024, 3, 5);
        private static readonly DateTime To = new DateTime(2024, 3, 6, 23, 59, 0);

        /// <summary>
        /// Every test in the "Remote" collection shares this fixture, so the service process and
        /// its credentials outlive a single test.
        /// </summary>
        private readonly RemoteServiceFixture m_service;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder for every
        /// database it creates, and Dispose deletes the folder with all its contents.
        /// </summary>
        private readonly string m_temp = Path.Combine(Path.GetTempPath(), "RemoteTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is built, before the test changes anything, and written back in
        /// Dispose.
        /// </summary>
        private readonly string m_oldDbPath = LocationSettings.GetCurrentPhocusDBPath();
        /// <summary>
        /// Field initializers run before the constructor body, so the snapshot of the settings
        /// files is taken before the test touches any setting.
        /// </summary>
        private readonly UserSettingsFiles m_settingsFiles = new UserSettingsFiles();

        public RemotePageTests(RemoteServiceFixture service)
        {
            m_service = service;
            // Reapplied for every test because Dispose reloads the settings from the restored
            // files, which drops these in-memory values.
            m_service.UseSettings();
            Directory.CreateDirectory(m_temp);
        }

        public void Dispose()
        {
            LocationSettings.SetDBPath(m_oldDbPath);
            // Restoring the files and reloading also undoes settings a test changed in memory,
            // such as the cleared remote password or the saved DMA.
            m_settingsFiles.Dispose();
            Directory.Delete(m_temp, true);
        }

        /// <summary>
        /// Waits for the message a page's background job posts last.
        /// </summary>
        private class JobEnd
        {
            /// <summary>
            /// The event stays set once the message arrives, so Wait still returns if the job ended
            /// before Wait was called.
            /// </summary>
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            /// <summary>
            /// Registration makes the mediator call the sink below, so it must happen before the
            /// command starts the job.
            /// </summary>
            public JobEnd() { Mediator.Register(this); }
            [MediatorMessageSink(MessageKeys.CanUpdateDataPath)]
            public void CanUpdateDataPath() { Done.Set(); }
            /// <summary>
            /// A job that never posts the message fails the test after 60 seconds instead of
            /// hanging it.
            /// </summary>
            public void Wait() { Assert.True(Done.Wait(TimeSpan.FromSeconds(60)), "the job did not finish"); }
        }

        /// <summary>
        /// A database in its own folder, with its audio folder below it.
        /// </summary>
        private string UseDatabase(string name)
        {
            // Each name gets its own subfolder of m_temp, so two databases in one test, such as A
            // and B, stay apart.
            string path = Path.Combine(m_temp, name);
            Directory.CreateDirectory(path);
            // Both the adapter's data path and the stored database path point at the same folder,
            // so the page and DbAdapter.GetNewAdapter open the same database.
            DbAdapter.SetDataPath(path);
            LocationSettings.SetDBPath(path);
            return path;
        }

        private static Logger MakeLogger(long serial, string soundFile)
        {
            // The phone is "0700" followed by the serial in decimal, which the download test
            // checks for each logger.
            Logger logger = new Logger { serial = serial, phone = "0700" + serial, latitude = 51.5f, longitude = -0.12f, logger_type = 3 };
            // Two epochs fall inside the range, at From plus 2 and 3 hours, with cnv 10 and 11 and
            // a third histogram bin equal to the epoch's index, so each copied value can be traced
            // back to its epoch.
            for (int i = 0; i < 2; i++)
            {
                Epoch epoch = new Epoch { start_date_time = From.AddHours(2 + i), cnv = 10 + i, lcf = 3, duration = 60, CNT2 = i, TH2 = 40, sound_file = soundFile };
                epoch.Histograms.Add(new Histogram { timestamp = epoch.start_date_time.AddMinutes(1), bins_array = new byte[] { 1, 2, (byte)i, 4 } });
                logger.Epoches.Add(epoch);
            }
            // Outside the dates: stays local.
            logger.Epoches.Add(new Epoch { start_date_time = From.AddDays(-3), cnv = 1, lcf = 1 });
            // One hour after From, inside the range, so it is expected to travel with the upload.
            logger.DeploymentRecords.Add(new DeploymentRecord { timestamp = From.AddHours(1), battery_remain = 80, temperature = 12.5f });
            return logger;
        }

        /// <summary>
        /// The remote page over the current database, with the service's credentials and the
        /// test's dates, and the named group selected.
        /// </summary>
        private RemoteViewModel OpenPage(string group)
        {
            // The credentials come from the fixture, and ProgramFromThePage overwrites Password
            // afterwards.
            RemoteViewModel page = new RemoteViewModel(null) { Username = m_service.Username, Password = m_service.Password };
            page.EndRangeDate = To;
            page.StartRangeDate = From;
            // Without a group the page keeps its own selection, and the download into database B
            // relies on that to fetch every logger.
            if (group != null)
                page.SelectedGroup = group;
            return page;
        }

        [Fact]
        public void UploadDeletingLocalData_ThenDownloadAllIntoAnotherDatabase_GivesTheSameData()
        {
            string a = UseDatabase("A");
            string sound = Path.Combine(a, "sound.wav");
            // A readable file at the epochs' sound path, whose text is compared after it has gone
            // up to the service and come back down.
            File.WriteAllBytes(sound, Encoding.ASCII.GetBytes("RIFF-sound"));
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                BatchDetail group = new BatchDetail { description = "Upload A" };
                group.Loggers.Add(MakeLogger(0x1A01, sound));
                group.Loggers.Add(MakeLogger(0x1A02, sound));
                db.BatchDetails.Add(group);
                db.SaveChanges();
            }
            RemoteViewModel page = OpenPage("Upload A");
            // With DeleteData set, the upload removes the local data, and the count below asserts
            // that no epochs at all remain in database A.
            page.DeleteData = true;
            JobEnd upload = new JobEnd();
            page.UploadCommand.Command.Execute(null);
            upload.Wait();
            // There is one success line per uploaded logger, so two loggers give a count of 2.
            Assert.Equal(2, page.RemoteMessage.Split('\n').Count(m => m.Contains(Resources.sUploadSuccess)));
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
                Assert.Equal(0, db.Epoches.Count());

            // An empty second database, so everything checked below must have come back from the
            // service.
            UseDatabase("B");
            page = OpenPage(null);
            JobEnd download = new JobEnd();
            page.DownloadCommand.Command.Execute(null);
            download.Wait();
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                foreach (long serial in new long[] { 0x1A01, 0x1A02 })
                {
                    Logger logger = db.Loggers.Include("Epoches.Histograms").Include("DeploymentRecords").Single(l => l.serial == serial);
                    Assert.Equal("0700" + serial, logger.phone);
                    List<Epoch> epochs = logger.Epoches.OrderBy(e => e.start_date_time).ToList();
                    // Exactly two epochs come back: the one three days before From was outside the
                    // upload range.
                    Assert.Equal(new[] { From.AddHours(2), From.AddHours(3) }, epochs.Select(e => e.start_date_time));
                    Assert.Equal(new long?[] { 10, 11 }, epochs.Select(e => e.cnv));
                    // epochs[1] was made with i = 1, so its bins are 1, 2, 1, 4 and its histogram
                    // timestamp is From plus 3 hours and 1 minute.
                    Assert.Equal(new byte[] { 1, 2, 1, 4 }, epochs[1].Histograms.Single().bins_array);
                    Assert.Equal(From.AddHours(3).AddMinutes(1), epochs[1].Histograms.Single().timestamp);
                    // The downloaded epoch's sound path points to a file holding the text written
                    // in database A.
                    Assert.Equal("RIFF-sound", File.ReadAllText(epochs[0].sound_file));
                    Assert.Equal(From.AddHours(1), logger.DeploymentRecords.Single().timestamp);
                }
            }
        }

        [Fact]
        public void DownloadBySerial_AddsOnlyTheMissingEpochs()
        {
            UseDatabase("C");
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                BatchDetail group = new BatchDetail { description = "Serial C" };
                group.Loggers.Add(MakeLogger(0x1C01, null));
                db.BatchDetails.Add(group);
                db.SaveChanges();
            }
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            // Uploads directly through RemoteRoutine, without the page, so the service holds both
            // in-range epochs; the list takes the serial as an int.
            Assert.True(routine.UploadLoggers(m_service.Username, m_service.Password, new List<int> { 0x1C01 }, ref result, "", From, To));
            DateTime second = From.AddHours(3);
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                // Deletes only the From plus 3 hours epoch locally, which leaves the From plus 2
                // hours epoch and the out-of-range one.
                db.Epoches.Remove(db.Epoches.First(e => e.start_date_time == second));
                db.SaveChanges();
            }

            RemoteViewModel page = OpenPage("Serial C");
            JobEnd download = new JobEnd();
            page.DownloadCommand.Command.Execute(null);
            download.Wait();
            Assert.Contains(Resources.sDownloadSuccess, page.RemoteMessage);
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                // Three local epochs drop to two after the removal and must be back at three after
                // the download; a duplicate of the From plus 2 hours epoch would make four.
                Assert.Equal(3, db.Epoches.Count(e => e.logger_serial == 0x1C01));
                // The restored epoch appears once, not twice.
                Assert.Equal(1, db.Epoches.Count(e => e.start_date_time == second));
            }
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            UseDatabase("D");
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            // Serial 1 is not in database D; with the wrong password the call returns false.
            Assert.False(routine.UploadLoggers(m_service.Username, "wrong", new List<int> { 1 }, ref result, "", From, To));
            // The refusal is reported as a message keyed by the log-in resource text, with the
            // failed-login text as its value.
            Assert.Contains(result.Messages, m => m.Key == Resources.sLogIn && m.Value?.ToString() == Resources.sFailedLogin);
        }

        /// <summary>
        /// A group of the serials in the current database, programmed from the remote page with the
        /// typed password, through the remote programming page its Program command opens.
        /// </summary>
        private ProgramRemoteViewModel ProgramFromThePage(string password, params long[] serials)
        {
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                BatchDetail group = new BatchDetail { description = "Program" };
                foreach (long serial in serials)
                    group.Loggers.Add(new Logger { serial = serial });
                db.BatchDetails.Add(group);
                db.SaveChanges();
            }
            RemoteViewModel page = OpenPage("Program");
            // Overrides the fixture password that OpenPage set, so a test can type a wrong one.
            page.Password = password;
            page.ProgramCommand.Command.Execute(null);
            // The Program command navigates instead of returning a page, so the new page is taken
            // from the navigation service and must be a ProgramRemoteViewModel.
            ProgramRemoteViewModel program = Assert.IsType<ProgramRemoteViewModel>(Nav.Service.CurrentPage);
            // A start time of 02:30, which shows up as the "02H30" ending of the config name.
            program.Epoch1StartDate = new DateTime(2000, 1, 1, 2, 30, 0);
            JobEnd end = new JobEnd();
            program.Program();
            end.Wait();
            return program;
        }

        [Fact]
        public void ProgramRemotely_SendsTheDefaultConfigurationForEachLogger_WithTheTypedCredentials()
        {
            UseDatabase("E");
            // Only the page holds the password.
            Settings.Default["RemotePassword"] = "";
            ProgramRemoteViewModel page = ProgramFromThePage(m_service.Password, 0x1E01, 0x1E02);
            Assert.StartsWith(Resources.sConfigProgrammingSuccess, page.ProgramStatusMessage);
            Assert.EndsWith("02H30", page.ConfigName);
            using (HttpClient client = new HttpClient())
                foreach (int serial in new[] { 0x1E01, 0x1E02 })
                {
                    // The service keeps each configuration it receives under configs/, named by
                    // the serial in decimal.
                    string sent = client.GetStringAsync(m_service.BaseUrl + "/configs/" + serial + ".json").Result;
                    Assert.Contains("\"" + page.ConfigName + "\"", sent);
                    // The blank database's default epoch threshold.
                    Assert.Contains("\"Threshold\": \"20\"", sent);
                }
        }

        [Fact]
        public void ProgramRemotely_WithAWrongPassword_Fails()
        {
            UseDatabase("G");
            ProgramRemoteViewModel page = ProgramFromThePage("wrong", 0x1F01);
            Assert.StartsWith(Resources.sConfigProgrammingFailed, page.ProgramStatusMessage);
            Assert.Contains(Resources.sLogIn + "-" + Resources.sFailedLogin, page.ProgramStatusMessage);
        }

        [Fact]
        public void DmaNames_ListTheItemsOfTheDmaSavedOnTheSettingsPage_AndChoosingOneSetsTheDma()
        {
            UseDatabase("F");
            // Logs in to learn the account id, under which the service stores DMA lists.
            AuthModel auth = ServiceHelper.CheckUsername(m_service.Username, m_service.Password).Result;
            using (HttpClient client = new HttpClient())
            {
                string account = m_service.BaseUrl + "/" + auth.Accounts.First().Id + "/";
                // Stores two DMA lists: North with two items and an empty South.
                client.PutAsync(account + "North.json", new StringContent("{\"name\":\"North\",\"items\":[{\"dma\":\"N1\",\"description\":\"Hill\",\"postcode\":\"AB1\",\"jobsite\":\"J7\"},{\"dma\":\"N2\",\"description\":\"Dale\",\"postcode\":\"AB2\",\"jobsite\":\"J8\"}]}")).Result.EnsureSuccessStatusCode();
                client.PutAsync(account + "South.json", new StringContent("{\"name\":\"South\",\"items\":[]}")).Result.EnsureSuccessStatusCode();
            }
            SettingsViewModel settings = new SettingsViewModel(null) { DMA = "North" };
            // Saving writes the user settings files, which UserSettingsFiles restores in Dispose.
            settings.SaveCommand.Command.Execute(null);

            RemoteViewModel page = OpenPage(null);
            // The DMA list fills in the background; the wait gives up after 30 seconds without
            // failing, and the assertions below then fail instead.
            SpinWait.SpinUntil(() => page.DMAFilter.Any(), TimeSpan.FromSeconds(30));
            // Each name joins dma, description, postcode and jobsite with " | ".
            Assert.Equal(new[] { "N1 | Hill | AB1 | J7", "N2 | Dale | AB2 | J8" }, page.DMANames);
            Assert.True(page.HasDMA);
            // With no choice made, the page takes the first item, N1.
            Assert.Equal("N1", page.DMAName);
            // Only N2's description matches "Dale", so the filter holds a single item.
            page.DMAFilterString = "Dale";
            page.SelectedDMA = Assert.Single(page.DMAFilter);
            Assert.Equal("N2", page.DMAName);
        }

        [Fact]
        public void Upload_WithASerialNotInTheDatabase_ReportsItAndUploadsTheOthers()
        {
            UseDatabase("H");
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                // Added without a group, because the routine is called directly with serials.
                db.Loggers.Add(MakeLogger(0x1D01, null));
                db.SaveChanges();
            }
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            // The overall call still returns true, although one serial is not in the database.
            Assert.True(routine.UploadLoggers(m_service.Username, m_service.Password, new List<int> { 0x1D09, 0x1D01 }, ref result, "", From, To));
            // Messages are keyed by the serial in upper-case hexadecimal, so 0x1D09 gives "1D09".
            Assert.Contains(result.Messages, m => m.Key == "1D09" && m.Value?.ToString() == Resources.sUploadFailed);
            Assert.Contains(result.Messages, m => m.Key == "1D01" && m.Value?.ToString() == Resources.sUploadSuccess);
        }
    }
}
