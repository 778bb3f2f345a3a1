/*
 * Runs the Device layer's routines against a StandInDevice built from a JSON state of loggers,
 * their records and their recordings. The routines covered are connection messages, readback,
 * sound readback, programming, clearing and record parsing. Each test instance points the location
 * settings and the data adapter at a fresh temporary folder, so every database row and audio file
 * it writes lands there. Dispose stops the manager, restores the saved database path, releases
 * SQLite pools and deletes that folder. Connect must run before any Device call that needs a
 * module. Saved epochs are checked by polling through Epochs, because records are saved on tasks
 * of their own.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeneralSettings;
using MicroPhocus.Tests.Comms;
using Valmebex.Data;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.Phocus.PhocusCore;
using Valmebex.Phocus.PhocusCore.Commands;
using Valmebex.MVVM.Messaging;
using Valmebex.PhocusCore;
using Xunit;
using Device = Valmebex.MicroPhocus.Application.Device;

namespace MicroPhocus.Tests.DeviceLayer
{
    /// <summary>
    /// The program's Device routines against the comms device stand-in, with a test database.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Logger serials used both in the module state and in ReadBack lists; Logger writes them
        /// in uppercase hex, so First appears as "1A2B".
        /// </summary>
        private const int First = 0x1A2B;
        private const int Second = 0x3C4D;

        private readonly string m_Folder;
        private readonly string m_SavedDbPath;
        /// <summary>
        /// Set by Connect or by the plug test; Dispose releases it only when one was made.
        /// </summary>
        private StandInDevice m_Device;

        public DeviceTests()
        {
            // A GUID in "N" format gives each test instance its own folder, so no two runs share a
            // database or audio files.
            m_Folder = Path.Combine(Path.GetTempPath(), "mpdev-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            // The current path is saved before redirecting, so that Dispose can put it back for
            // whatever runs next.
            m_SavedDbPath = LocationSettings.GetCurrentPhocusDBPath();
            LocationSettings.SetDBPath(m_Folder);
            DbAdapter.SetDataPath(m_Folder);
        }

        public void Dispose()
        {
            // Stopping the manager and waiting until it lists no device keeps the next test from
            // seeing this test's module.
            Device.Manager.Stop(true);
            StandInDevice.WaitFor(() => !Device.Manager.ConnectedDevices.Any());
            if (m_Device != null)
                m_Device.Dispose();
            LocationSettings.SetDBPath(m_SavedDbPath);
            // Clearing the pools and forcing a collection lets go of SQLite file handles; while
            // they are held, Directory.Delete throws IOException on the database file.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Records are saved on tasks of their own, which may still be writing.
            StandInDevice.WaitFor(() =>
            {
                // Returning false on IOException makes WaitFor retry the delete until the
                // background saves let go of the files.
                try { Directory.Delete(m_Folder, true); return true; }
                catch (IOException) { return false; }
            });
        }

        /// <summary>
        /// A record as a logger keeps it: one noise-logging epoch with its histogram.
        /// </summary>
        private static string Record(string start, int cnv, int lcf, string gps = "5130.00,00007.50,1")
        {
            // Each 15-value group counts up from cnv, so cnv 12 gives 12 to 26; six groups plus
            // the ten ones of "BINS 90-99" make the 100 bins the readback test expects.
            string bins = string.Join(",", Enumerable.Range(0, 15).Select(i => (i + cnv).ToString()));
            // The readback test traces these fields: DISCHARGED "120 85" becomes coulomb count 120
            // and battery 85 percent, TH "20,15,10" comes back as TH2, TH3 and TH4 of 10, 15 and
            // 20, CONFIG GUID "1F" reads as hex 0x1F, and LENGTH 900 becomes the duration.
            return "{\"EPOCH TIME\":\"" + start + "\",\"TIMESTAMP\":\"" + start + "\",\"LOG ID\":\"5\",\"TYPE\":\"1\",\"LENGTH\":\"900\","
                + "\"CNV\":\"" + cnv + "\",\"LCF\":\"" + lcf + "\",\"RESULT\":\"1\",\"BATTERY\":\"36\",\"DISCHARGED\":\"120 85\",\"TEMPERATURE\":\"14\","
                + "\"OUTLIER THRESH\":\"17\",\"TH\":\"20,15,10\",\"CNT\":\"1,2,3\",\"CONFIG GUID\":\"1F\",\"GPS\":\"" + gps + "\","
                + "\"BINS 00-14\":\"" + bins + "\",\"BINS 15-29\":\"" + bins + "\",\"BINS 30-44\":\"" + bins + "\",\"BINS 45-59\":\"" + bins + "\","
                + "\"BINS 60-74\":\"" + bins + "\",\"BINS 75-89\":\"" + bins + "\",\"BINS 90-99\":\"" + string.Join(",", Enumerable.Repeat("1", 10)) + "\"}";
        }

        /// <summary>
        /// Builds one logger entry of the module state from a hex serial, whether the module
        /// reaches it, and raw record and recording fragments; an empty string yields an empty
        /// array.
        /// </summary>
        private static string Logger(int serial, bool inRange, string records, string recordings = "")
        {
            return "{\"serial\":\"" + serial.ToString("X") + "\",\"in_range\":" + (inRange ? "true" : "false")
                + ",\"records\":[" + records + "],\"recordings\":[" + recordings + "]}";
        }

        private void Connect(params string[] loggers)
        {
            m_Device = new StandInDevice("{\"version\":\"2.0\",\"loggers\":[" + string.Join(",", loggers) + "]}");
            // StartDevices starts the Device manager, and the assertion waits until it has found
            // exactly the one module made here.
            MicroPhocus.Tests.Pages.CommsModule.StartDevices();
            Assert.True(StandInDevice.WaitFor(() => Device.Manager.ConnectedDevices.Count() == 1));
        }

        /// <summary>
        /// A new adapter on each call sees rows that background tasks saved after earlier polls;
        /// ordering by start time makes index 0 the earliest epoch.
        /// </summary>
        private static List<Epoch> Epochs(long serial)
        {
            using (var db = DbAdapter.GetNewAdapter())
                return db.Epoches.Include("Histograms").Where(e => e.logger_serial == serial).OrderBy(e => e.start_date_time).ToList();
        }

        /// <summary>
        /// Notes the connection messages the Device layer posts.
        /// </summary>
        private class ConnectionSink
        {
            /// <summary>
            /// Adds are locked because the messages may arrive on other threads; "+" or "-" before
            /// the serial keeps the plug and unplug order checkable.
            /// </summary>
            public readonly List<string> Posted = new List<string>();

            [MediatorMessageSink(MessageKeys.LoggerConnected)]
            public void Connected(ConnectionArgs e) { lock (Posted) Posted.Add("+" + e.Device.DeviceSerial); }

            [MediatorMessageSink(MessageKeys.LoggerDisconnected)]
            public void Disconnected(ConnectionArgs e) { lock (Posted) Posted.Add("-" + e.Device.DeviceSerial); }
        }

        [Fact]
        public void PluggingAndUnpluggingAModule_PostsConnectedAndDisconnected()
        {
            var sink = new ConnectionSink();
            // Registering hooks the sink's attributed methods to the connected and disconnected
            // message keys.
            Mediator.Register(sink);
            var menu = new Valmebex.MicroPhocus.Application.ViewModels.MainMenu(null);
            Environment.SetEnvironmentVariable("USBCLASS_DEVICE_DIR", Path.Combine(m_Folder, "usb"));
            // Registering must succeed with a zero window handle; with no StartDevices call here,
            // the module made next is found only through this registration.
            Assert.True(Device.Manager.RegisterForDeviceChange(IntPtr.Zero));
            try
            {
                m_Device = new StandInDevice();
                Assert.True(StandInDevice.WaitFor(() => Device.Manager.ConnectedDevices.Count() == 1));
                // The main menu's connected icon follows the messages.
                Assert.True(StandInDevice.WaitFor(() => menu.IsDeviceConnected));
                m_Device.Unplug();
                Assert.True(StandInDevice.WaitFor(() => !Device.Manager.ConnectedDevices.Any()));
                Assert.True(StandInDevice.WaitFor(() => !menu.IsDeviceConnected));

                // Exactly one connect and then one disconnect, in that order, for the module's
                // serial.
                Assert.Equal(new[] { "+" + StandInDevice.Serial, "-" + StandInDevice.Serial }, sink.Posted.ToArray());
            }
            finally
            {
                // Clearing the handlers in finally undoes the registration even when an assertion
                // fails, so later tests get no change notifications.
                Device.Manager.ClearDeviceHandlers();
            }
        }

        [Fact]
        public void AModulePluggedInBeforeTheStart_IsReportedWhenTheManagerStarts()
        {
            var sink = new ConnectionSink();
            Mediator.Register(sink);
            var menu = new Valmebex.MicroPhocus.Application.ViewModels.MainMenu(null);
            // The menu starts disconnected, so its later true can only come from the message
            // posted when the manager starts.
            Assert.False(menu.IsDeviceConnected);

            Connect();

            Assert.True(StandInDevice.WaitFor(() => menu.IsDeviceConnected));
            // A single "+" entry: a module already present when the manager starts is reported
            // once.
            Assert.Equal(new[] { "+" + StandInDevice.Serial }, sink.Posted.ToArray());
        }

        [Fact]
        public void ReadBack_SavesEachLoggersEpochsWithTheValuesTheModuleHeld()
        {
            // First holds two records and Second one, and both are read back in one call.
            Connect(Logger(First, true, Record("01/03/26 02:00:00", 12, 34) + "," + Record("02/03/26 02:00:00", 40, 7)),
                    Logger(Second, true, Record("01/03/26 03:00:00", 20, 50)));

            RoutineResult result = Device.ReadBack(new List<int> { First, Second });

            // Joining the messages as "key: value" makes a failure show which logger failed and
            // why.
            Assert.True(result.Success, string.Join("; ", result.Messages.Select(m => m.Key + ": " + m.Value)));
            Assert.Equal(DeviceReadBackResultsCode.SuccessWithLog, Device.ReadBackResultsCode);
            // The epochs are saved on background tasks, so their counts are polled rather than
            // read once.
            Assert.True(StandInDevice.WaitFor(() => Epochs(First).Count == 2 && Epochs(Second).Count == 1));
            Epoch epoch = Epochs(First)[0];
            // The start string is read day first with a two-digit year, as the expected DateTime
            // shows.
            Assert.Equal(new DateTime(2026, 3, 1, 2, 0, 0), epoch.start_date_time);
            Assert.Equal(12, epoch.cnv);
            Assert.Equal(34, epoch.lcf);
            Assert.Equal(900, epoch.duration);
            Assert.Equal(85f, epoch.battery_percent_remaining);
            Assert.Equal(120, epoch.coulomb_count);
            Assert.Equal(new int?[] { 10, 15, 20 }, new[] { epoch.TH2, epoch.TH3, epoch.TH4 });
            // "5130.00" is 51 degrees 30 minutes, so 51 + 30/60 = 51.5, compared to three
            // decimals.
            Assert.Equal(51.5f, epoch.latitude.Value, 3);
            Assert.Equal(0x1F, epoch.config_guid);
            // 6 groups of 15 bins plus 10 more give 100 bins, held in one histogram.
            Assert.Equal(100, epoch.Histograms.Single().ListOfBins.Count());
            Assert.Equal(50, Epochs(Second)[0].lcf);
        }

        [Fact]
        public void ReadBack_ReportsALoggerOutOfRange_AndStillReadsTheOthers()
        {
            // Second is out of range and has no records.
            Connect(Logger(First, true, Record("01/03/26 02:00:00", 12, 34)), Logger(Second, false, ""));

            // VisibleLoggers lists only the loggers the module reaches.
            Assert.Equal(new[] { First }, Device.VisibleLoggers().ToArray());
            RoutineResult result = Device.ReadBack(new List<int> { First, Second });

            Assert.False(result.Success);
            // The one message is keyed by the unreachable serial in hex; First's epoch is still
            // saved.
            Assert.Equal(new[] { Second.ToString("X") }, result.Messages.Keys.ToArray());
            Assert.True(StandInDevice.WaitFor(() => Epochs(First).Count == 1));
        }

        [Fact]
        public void ReadBackSound_SavesTheRecordingAsWaveFilesBesideItsEpoch()
        {
            // The logger and its epoch exist before the readback and the module holds no records,
            // so the recording can only attach to this epoch.
            using (var db = DbAdapter.GetNewAdapter())
            {
                db.Loggers.Add(new Valmebex.MicroPhocus.MicroPhocusDatabase.Logger { serial = First });
                db.Epoches.Add(new Epoch { logger_serial = First, start_date_time = new DateTime(2026, 3, 1, 2, 0, 0), duration = 900 });
                db.SaveChanges();
            }
            // Three seconds of noise: more than a reply of 120 lines of 64 samples holds.
            string noise = string.Join(",", Enumerable.Range(0, 12000).Select(i => i % 200 - 100));
            Connect(Logger(First, true, "", "{\"time\":\"01/03/26 02:20:00\",\"sample_rate\":4000,\"noise\":[" + noise + "],\"radio\":[7]}"));

            Assert.True(Device.ReadBack(new List<int> { First }, true).Success);

            Epoch epoch = Epochs(First).Single();
            // The file goes under the audio path, in a folder named by the serial in decimal
            // (0x1A2B is 6699), named by the epoch id and its start time.
            Assert.Equal(Path.Combine(LocationSettings.GetPhocusAudioPath(), First.ToString(), epoch.id + " 01-03-26 02-00-00.wav"), epoch.sound_file);
            // A 44-byte header plus 12000 samples of two bytes each: 44 + 24000 bytes.
            Assert.Equal(44 + 24000, new FileInfo(epoch.sound_file).Length);
            // The radio recording holds one sample, so 44 + 2 bytes.
            Assert.Equal(44 + 2, new FileInfo(epoch.radio_sound_file).Length);
        }

        [Fact]
        public void ReadBackSound_SavesTheRecordingOfALoggerReadForTheFirstTime()
        {
            // Here the logger has a record as well as a recording, and no epoch exists before the
            // readback.
            Connect(Logger(First, true, Record("01/03/26 02:00:00", 12, 34), "{\"time\":\"01/03/26 02:20:00\",\"sample_rate\":4000,\"noise\":[1,-2,3],\"radio\":[7]}"));

            // Another writer holds the database for a moment, so the record's save waits.
            Task<RoutineResult> readBack;
            using (var db = DbAdapter.GetNewAdapter())
            using (db.Database.BeginTransaction())
            {
                // ReadBack starts on a pool thread while the transaction is open, and the
                // half-second sleep keeps it open so the record's save has to wait until disposal
                // releases it.
                readBack = Task.Run(() => Device.ReadBack(new List<int> { First }, true));
                Thread.Sleep(500);
            }

            // Result blocks until the readback ends; it must still succeed after its save waited.
            Assert.True(readBack.Result.Success);
            // Three samples: 44 + 6 bytes.
            Assert.Equal(44 + 6, new FileInfo(Epochs(First).Single().sound_file).Length);
        }

        [Fact]
        public void Program_WritesTheConfiguration_AndReadDeviceConfigReturnsIt()
        {
            Connect(Logger(First, true, ""));
            // The name's colon comes back from the module as "H", as the first assertion after the
            // read shows.
            var config = new Configuration { guid = 0x2A, name = "06:00", duration = 900, TH2 = 8, TH3 = 9, TH4 = 10, auto_readback = true };
            config.EpochConfigurations.Add(new EpochConfiguration { start_time = DateTime.Today.AddHours(6) });
            config.EpochConfigurations.Add(new EpochConfiguration { start_time = DateTime.Today.AddHours(12).AddMinutes(30) });
            config.EpochConfigurations.Add(new EpochConfiguration { start_time = DateTime.Today.AddHours(18) });
            config.DrivebyConfiguration = new DrivebyConfiguration { enabled = true, start_time = DateTime.Today.AddHours(8), end_time = DateTime.Today.AddHours(17), interval = 5, days = 0x1F };
            RoutineResult result = new RoutineResult { Success = true };

            // An empty logger list programs the module only; the loggers are programmed separately
            // afterward.
            Assert.True(((IPhocusRoutine)new LocalRoutine()).Program(new List<int>(), config, ref result));
            Configuration read = Device.ReadDeviceConfig();

            Assert.Equal("06H00", read.name);
            Assert.True(read.auto_readback);
            Assert.Equal(new[] { "06:00", "12:30", "18:00" }, read.EpochConfigurations.Select(e => e.start_time.Value.ToString("HH:mm")).ToArray());
            Assert.Equal(new[] { 8, 9, 10 }, new[] { read.TH2, read.TH3, read.TH4 });
            Assert.Equal(0x1F, read.DrivebyConfiguration.days);
            Assert.Equal("17:00", read.DrivebyConfiguration.end_time.ToString("HH:mm"));
            // The read configuration has HTTP checked although this configuration sets no
            // broadcast settings.
            Assert.True(read.BroadcastConfiguration.http_checked);
            RoutineResult loggers = new RoutineResult { Success = true };
            // First is in range, so programming it reports no messages.
            Assert.True(((IPhocusRoutine)new LocalRoutine()).ProgramLoggers(new List<int> { First }, ref loggers));
            Assert.False(loggers.HasMessages);
        }

        [Fact]
        public void ClearComms_EmptiesTheModule()
        {
            Connect(Logger(First, true, Record("01/03/26 02:00:00", 12, 34)));
            // The first readback shows the module held a log before the clear.
            Device.ReadBack(new List<int> { First });
            Assert.Equal(DeviceReadBackResultsCode.SuccessWithLog, Device.ReadBackResultsCode);

            Device.ClearComms();
            // An empty list reads no logger but still sets ReadBackResultsCode, now no-data after
            // ClearComms.
            Device.ReadBack(new List<int>());

            Assert.Equal(Valmebex.Phocus.PhocusComms.ResultCodes.PHSCMD_ERR_NO_DATA, Device.ReadBackResultsCode);
        }

        [Fact]
        public void RecRead_ParsesARecord_WithTheHemisphereThatTheConfidenceGives()
        {
            // The GPS string carries N and W letters and a confidence of 126; battery and
            // temperature are swapped for a decimal and a negative value.
            Connect(Logger(First, true, Record("01/03/26 02:00:00", 12, 34, "N5130.0000,W00007.3000,126")
                .Replace("\"BATTERY\":\"36\"", "\"BATTERY\":\"3.6\"").Replace("\"TEMPERATURE\":\"14\"", "\"TEMPERATURE\":\"-2.5\"")));
            // The commands go in order through the single connected device: target the logger,
            // wake it, download and reset before RecRead.
            PhocusDevice device = Device.Manager.ConnectedDevices.Single();
            device.SendCommand(new Target(First));
            device.SendCommand(new Wake());
            device.QueryCommand(new RecDL());
            device.QueryCommand(new RecReset());

            RecRead read = new RecRead();
            device.QueryCommand(read);

            Assert.Equal(First, read.LoggerData.Serial);
            var epoch = read.LoggerData.Epochs.Values.Single();
            Assert.Equal(12, epoch.CNV);
            // Both coordinates come out negative despite the N and W letters, so the hemisphere
            // follows the confidence value.
            Assert.True(epoch.Location.Latitude < -51.4f && epoch.Location.Longitude < -0.1f);
            Assert.Equal(100, epoch.Histograms.Single().Value.Count);
            // Battery and temperature keep their decimals and sign.
            Assert.Equal(3.6f, epoch.BatteryVoltage);
            Assert.Equal(-2.5f, epoch.Temperature);
            // The two-argument conversion signs the whole coordinate, whatever the culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator, so a culture-bound parse would
            // misread "5130.1550".
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The expected value reads the fraction as seconds: 51 + 30/60 + 15.5/3600 ≈
                // 51.5043, negated, compared to four places.
                Assert.Equal(-(51 + 30 / 60f + 15.5f / 3600), read.ConvertDegreesAngleToCoordinates("-5130.1550", false), 4);
            }
            finally
            {
                // Restoring the culture keeps later tests on this thread parsing as before.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
