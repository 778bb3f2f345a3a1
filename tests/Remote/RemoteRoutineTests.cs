using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using GeneralSettings;
using Valmebex.Data;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.Foundation.TransferModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Xunit;

namespace MicroPhocus.Tests.Remote
{
    /// <summary>
    /// The remote page's jobs through RemoteRoutine and ServiceHelper against the stand-in service.
    /// </summary>
    public class RemoteRoutineTests : IClassFixture<RemoteServiceFixture>, IDisposable
    {
        private static readonly DateTime From = new DateTime(2024, 3, 5);
        private static readonly DateTime To = new DateTime(2024, 3, 6, 23, 59, 0);

        private readonly RemoteServiceFixture m_service;
        private readonly string m_temp = Path.Combine(Path.GetTempPath(), "RemoteTests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_oldDbPath = LocationSettings.GetCurrentPhocusDBPath();

        public RemoteRoutineTests(RemoteServiceFixture service)
        {
            m_service = service;
            Directory.CreateDirectory(m_temp);
        }

        public void Dispose()
        {
            LocationSettings.SetDBPath(m_oldDbPath);
            Directory.Delete(m_temp, true);
        }

        /// <summary>
        /// A database in its own folder, with its audio folder below it.
        /// </summary>
        private string UseDatabase(string name)
        {
            string path = Path.Combine(m_temp, name);
            Directory.CreateDirectory(path);
            DbAdapter.SetDataPath(path);
            LocationSettings.SetDBPath(path);
            return path;
        }

        private static Logger MakeLogger(long serial, string soundFile)
        {
            Logger logger = new Logger { serial = serial, phone = "0700" + serial, latitude = 51.5f, longitude = -0.12f, logger_type = 3 };
            for (int i = 0; i < 2; i++)
            {
                Epoch epoch = new Epoch { start_date_time = From.AddHours(2 + i), cnv = 10 + i, lcf = 3, duration = 60, CNT2 = i, TH2 = 40, sound_file = soundFile };
                epoch.Histograms.Add(new Histogram { timestamp = epoch.start_date_time.AddMinutes(1), bins_array = new byte[] { 1, 2, (byte)i, 4 } });
                logger.Epoches.Add(epoch);
            }
            // Outside the dates: stays local.
            logger.Epoches.Add(new Epoch { start_date_time = From.AddDays(-3), cnv = 1, lcf = 1 });
            logger.DeploymentRecords.Add(new DeploymentRecord { timestamp = From.AddHours(1), battery_remain = 80, temperature = 12.5f });
            return logger;
        }

        [Fact]
        public void UploadTwoLoggers_ThenDownloadAll_GivesTheSameData()
        {
            string a = UseDatabase("A");
            string sound = Path.Combine(a, "sound.wav");
            File.WriteAllBytes(sound, Encoding.ASCII.GetBytes("RIFF-sound"));
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                db.Loggers.Add(MakeLogger(0x1A01, sound));
                db.Loggers.Add(MakeLogger(0x1A02, sound));
                db.SaveChanges();
            }
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            Assert.True(routine.UploadLoggers(m_service.Username, m_service.Password, new List<int> { 0x1A01, 0x1A02 }, ref result, "North", From, To));
            Assert.Equal(2, result.Messages.Count(m => m.Value?.ToString() == Resources.sUploadSuccess));

            UseDatabase("B");
            result = new RoutineResult();
            Assert.True(routine.DownloadLoggers(m_service.Username, m_service.Password, new List<int>(), From, To, ref result));
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                foreach (long serial in new long[] { 0x1A01, 0x1A02 })
                {
                    Logger logger = db.Loggers.Include("Epoches.Histograms").Include("DeploymentRecords").Single(l => l.serial == serial);
                    Assert.Equal("0700" + serial, logger.phone);
                    List<Epoch> epochs = logger.Epoches.OrderBy(e => e.start_date_time).ToList();
                    Assert.Equal(new[] { From.AddHours(2), From.AddHours(3) }, epochs.Select(e => e.start_date_time));
                    Assert.Equal(new long?[] { 10, 11 }, epochs.Select(e => e.cnv));
                    Assert.Equal(new byte[] { 1, 2, 1, 4 }, epochs[1].Histograms.Single().bins_array);
                    Assert.Equal(From.AddHours(3).AddMinutes(1), epochs[1].Histograms.Single().timestamp);
                    Assert.Equal("RIFF-sound", File.ReadAllText(epochs[0].sound_file));
                    Assert.Equal(From.AddHours(1), logger.DeploymentRecords.Single().timestamp);
                }
            }
        }

        [Fact]
        public void DownloadBySerial_AddsOnlyMissingEpochs()
        {
            UseDatabase("C");
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
            {
                db.Loggers.Add(MakeLogger(0x1C01, null));
                db.SaveChanges();
            }
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            Assert.True(routine.UploadLoggers(m_service.Username, m_service.Password, new List<int> { 0x1C01 }, ref result, "", From, To));

            result = new RoutineResult();
            Assert.True(routine.DownloadLoggers(m_service.Username, m_service.Password, new List<int> { 0x1C01 }, From, To, ref result));
            using (MicroPhocusEntities db = DbAdapter.GetNewAdapter())
                Assert.Equal(3, db.Epoches.Count(e => e.logger_serial == 0x1C01));
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            UseDatabase("D");
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            Assert.False(routine.UploadLoggers(m_service.Username, "wrong", new List<int> { 1 }, ref result, "", From, To));
            Assert.Contains(result.Messages, m => m.Key == Resources.sLogIn && m.Value?.ToString() == Resources.sFailedLogin);
        }

        [Fact]
        public void ProgramRemotely_SendsTheConfigurationForEachSerial()
        {
            UseDatabase("E");
            Configuration config = new Configuration { name = "Night E", duration = 600, max_seconds_histogram = 30, threshold = 12 };
            IPhocusRoutine routine = new RemoteRoutine();
            RoutineResult result = new RoutineResult();
            Assert.True(routine.Program(new List<int> { 0x1E01, 0x1E02 }, config, ref result));
            Assert.False(result.HasMessages);
            using (HttpClient client = new HttpClient())
                foreach (int serial in new[] { 0x1E01, 0x1E02 })
                    Assert.Contains("\"Night E\"", client.GetStringAsync(m_service.BaseUrl + "/configs/" + serial + ".json").Result);
        }

        [Fact]
        public void DmaNames_FindTheNameAtOrAfterTheGivenOne()
        {
            AuthModel auth = ServiceHelper.CheckUsername(m_service.Username, m_service.Password).Result;
            using (HttpClient client = new HttpClient())
            {
                string account = m_service.BaseUrl + "/" + auth.Accounts.First().Id + "/";
                client.PutAsync(account + "North.json", new StringContent("{\"name\":\"North\",\"items\":[{\"dma\":\"N1\",\"postcode\":\"AB1\"}]}")).Result.EnsureSuccessStatusCode();
                client.PutAsync(account + "South.json", new StringContent("{\"name\":\"South\",\"items\":[]}")).Result.EnsureSuccessStatusCode();
            }

            DMAModel found = ServiceHelper.GetDmaNames("Nor").Result;
            Assert.Equal("North", found.name);
            Assert.Equal("AB1", found.items.Single().postcode);
            Assert.Null(ServiceHelper.GetDmaNames("T").Result);
        }
    }
}
