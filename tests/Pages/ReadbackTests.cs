using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM.Messaging;
using Xunit;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// The readback page against the comms module stand-in: the module holds one record of logger
    /// 1A2B, logger 3C4D is in radio range with one record, 5E6F is not.
    /// </summary>
    public class ReadbackTests : PageDatabase
    {
        private const string State = @"{""records"": [{""REC LOGGER ID"": ""1A2B"", ""EPOCH TIME"": ""01/03/24 02:00:00"", ""TYPE"": ""1"", ""CNV"": ""25"", ""LCF"": ""40"", ""LENGTH"": ""900"", ""CONFIG GUID"": ""0""}],
            ""loggers"": [{""serial"": ""3C4D"", ""records"": [{""REC LOGGER ID"": ""3C4D"", ""EPOCH TIME"": ""01/03/24 02:00:00"", ""TYPE"": ""1"", ""CNV"": ""30"", ""LCF"": ""50"", ""LENGTH"": ""900"", ""CONFIG GUID"": ""0""}]},
                          {""serial"": ""5E6F"", ""in_range"": false}]}";

        /// <summary>
        /// Waits until the epochs of these loggers are stored (each record is stored on a task of
        /// its own, which must end before the next test points the database elsewhere).
        /// </summary>
        private static void WaitStored(params long[] serials)
        {
            CommsModule.Assert(() =>
            {
                using (var db = DbAdapter.GetNewAdapter())
                    return serials.All(s => db.Epoches.Any(e => e.logger_serial == s));
            }, "the records were not stored");
        }

        /// <summary>
        /// Runs the readback command of the page (one per process, as the main menu opens it)
        /// with the given group selected and waits for it.
        /// </summary>
        private static ReadbackCommsViewModel ReadBack(string group)
        {
            var page = ReadbackCommsViewModel.GetPage(null);
            foreach (var batch in page.BatchContext.Batches.Where(b => b.DisplayName == group))
                batch.IsSelected = true;
            page.ReadBackCommand.Execute(null);
            CommsModule.Assert(() => page.ReadBackFinished && page.ReadbackResults, "readback did not finish");
            return page;
        }

        [CommsFact]
        public void ReadbackCommandReadsTheModuleAndTheGroupsLoggersIntoTheDatabase()
        {
            AddLoggers("North", 0x3C4D);
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = ReadBack("North");

                Assert.Equal(new[] { Resources.sReadbackSuccess }, page.FailedMessageList);
                WaitStored(0x1A2B, 0x3C4D);
                Assert.Contains("< /TARGET=3C4D", module.Trace);
            }
        }

        [CommsFact]
        public void ALoggerOutOfRangeIsListedAsFailed()
        {
            AddLoggers("South", 0x3C4D, 0x5E6F);
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = ReadBack("South");

                Assert.Equal(new[] { Resources.sReadbackFailedLoggers, "5E6F: " + Resources.sLoggerNotInRange, " " }, page.FailedMessageList);
                Assert.False(page.ShowMessagePrompt);
                WaitStored(0x1A2B, 0x3C4D);
            }
        }

        [CommsFact]
        public void FoundLoggersAreReadBackWhenSelected()
        {
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = ReadbackCommsViewModel.GetPage(null);
                try
                {
                    page.BatchContext.FindLoggersCommand.Execute(null);
                    CommsModule.Assert(() => page.BatchContext.FoundLoggerCollection.Count > 0, "no logger found");
                    var found = Assert.Single(page.BatchContext.FoundLoggerCollection);
                    Assert.Equal(0x3C4D, found.Serial);

                    found.IsSelected = true;
                    page.ReadBackCommand.Execute(null);
                    CommsModule.Assert(() => page.ReadBackFinished && page.ReadbackResults, "readback did not finish");
                    WaitStored(0x1A2B, 0x3C4D);
                }
                finally
                {
                    // The page is one per process: the next test opens it with no logger found.
                    page.BatchContext.FoundLoggerCollection.Clear();
                }
            }
        }

        [CommsFact]
        public void ConnectingTheModuleReadsItBackAutomatically()
        {
            AddLoggers(null, 0x3C4D);
            var page = ReadbackCommsViewModel.GetPage(null);
            // A readback that another test's connection started must end first: the page reads
            // back once at a time.
            CommsModule.Assert(() => !page.Reading, "an earlier readback is still running");
            page.ReadbackResults = false;
            Device.Manager.RegisterForDeviceChange(IntPtr.Zero);
            try
            {
                using (var module = new CommsModule(State))
                {
                    CommsModule.Assert(() => page.ReadbackResults, "no readback on connection");
                    Assert.Equal(new[] { Resources.sReadbackSuccess }, page.FailedMessageList);
                    WaitStored(0x1A2B, 0x3C4D);
                    // The readback's last step asks the module again; it ends before the module goes.
                    CommsModule.Assert(() => page.BatchContext.DeviceConnected, "the readback did not end");
                    Assert.True(page.ConnectedDevice);
                }
            }
            finally
            {
                Device.Manager.ClearDeviceHandlers();
            }
        }

        [CommsFact]
        public void UnpluggingOneOfTwoModulesLeavesTheOtherInUseAndStopEndsIt()
        {
            var page = ReadbackCommsViewModel.GetPage(null);
            CommsModule.Assert(() => !page.Reading, "an earlier readback is still running");
            page.BatchContext.DeviceConnected = false;
            Device.Manager.RegisterForDeviceChange(IntPtr.Zero);
            try
            {
                using (var first = new CommsModule(State))
                {
                    CommsModule.Assert(() => page.BatchContext.DeviceConnected, "the readback did not end");
                    page.BatchContext.DeviceConnected = false;
                    // Disposing the second module stops the device manager: Stop must end.
                    using (var second = new CommsModule(State, first.Folder, "0B-2C-3D"))
                    {
                        CommsModule.Assert(() => page.BatchContext.DeviceConnected, "the readback did not end");
                        page.BatchContext.DeviceConnected = false;
                        second.Unplug();
                        // The page's handler asks the module left whether it is in use.
                        CommsModule.Assert(() => page.BatchContext.DeviceConnected, "the unplugging was not handled");
                        Assert.Equal("0A-1B-2C", Device.Manager.ConnectedDevices.Single().DeviceSerial);
                        // Its records were read when it was connected.
                        Assert.Equal(new[] { Resources.sNoDataToReadback }, ReadBack(null).FailedMessageList);
                        WaitStored(0x1A2B);
                    }
                }
            }
            finally
            {
                Device.Manager.ClearDeviceHandlers();
            }
        }

        [CommsFact]
        public void ConnectingReadsBackTheLoggersStoredSinceThePageListedThem()
        {
            var page = ReadbackCommsViewModel.GetPage(null);
            CommsModule.Assert(() => !page.Reading, "an earlier readback is still running");
            // Stored after the page loaded its list, as the saves of an earlier readback are.
            AddLoggers(null, 0x3C4D);
            page.ReadbackResults = false;
            Device.Manager.RegisterForDeviceChange(IntPtr.Zero);
            try
            {
                using (var module = new CommsModule(State))
                {
                    CommsModule.Assert(() => page.ReadbackResults, "no readback on connection");
                    Assert.Contains("< /TARGET=3C4D", module.Trace);
                    CommsModule.Assert(() => page.BatchContext.DeviceConnected, "the readback did not end");
                }
            }
            finally
            {
                Device.Manager.ClearDeviceHandlers();
            }
        }

        [CommsFact]
        public void YesClearsTheModuleSoTheNextReadbackFindsNoData()
        {
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = ReadBack(null);
                Assert.Equal(new[] { Resources.sReadbackSuccess }, page.FailedMessageList);
                WaitStored(0x1A2B);

                // The page asks whether to clear the module (a Windows message box); Yes runs this.
                page.YesDeleteCommand.Command.Execute(null);
                Assert.False(page.ShowMessagePrompt);
                CommsModule.Assert(() => module.Trace.Contains("< /FSCLEAR"), "the module was not cleared");

                page = ReadBack(null);
                Assert.Equal(new[] { Resources.sNoDataToReadback }, page.FailedMessageList);
            }
        }

        [CommsFact]
        public void CancelStopsTheReadbackBeforeTheRemainingLoggers()
        {
            // Five loggers in range with 300 epochs each, so the readback takes a while.
            long[] serials = Enumerable.Range(0x100, 5).Select(s => (long)s).ToArray();
            string loggers = string.Join(",", serials.Select(s => string.Format(@"{{""serial"": ""{0:X}"", ""records"": [{1}]}}", s,
                string.Join(",", Enumerable.Range(0, 300).Select(i => string.Format(CultureInfo.InvariantCulture,
                    @"{{""REC LOGGER ID"": ""{0:X}"", ""EPOCH TIME"": ""{1:dd/MM/yy HH:mm:ss}"", ""TYPE"": ""1""}}", s, new DateTime(2024, 3, 1).AddMinutes(i)))))));
            using (var module = new CommsModule(@"{""loggers"": [" + loggers + "]}"))
            {
                module.Connect();
                // Stored once the module is found, so the readback on connection reads none of them.
                AddLoggers("Far", serials);
                var page = ReadbackCommsViewModel.GetPage(null);
                page.BatchContext.Batches.Single().IsSelected = true;
                page.ReadBackCommand.Execute(null);
                CommsModule.Assert(() => module.Trace.Contains("< /TARGET=100"), "the loggers were not reached");
                page.CancelReadbackCommand.Execute(null);
                CommsModule.Assert(() => page.ReadBackFinished, "readback did not finish");

                int targeted = module.Trace.Split('\n').Count(l => l.StartsWith("< /TARGET="));
                Assert.InRange(targeted, 1, serials.Length - 1);
                // Records are left on the module: no success, no offer to clear it.
                Assert.Equal(new[] { Resources.sReadbackFailedLoggers, Resources.sDevice + ": " + Resources.sCancel, " " }, page.FailedMessageList);
                Assert.False(page.ShowMessagePrompt);

                // The epochs read before the cancel are stored one by one: wait until a second
                // passes with none added.
                int last = -1, same = 0;
                CommsModule.Assert(() =>
                {
                    using (var db = DbAdapter.GetNewAdapter())
                    {
                        int stored = db.Epoches.Count();
                        same = stored == last ? same + 1 : 0;
                        last = stored;
                    }
                    return same >= 20;
                }, "the epochs were still being stored");
            }
        }

        [CommsFact]
        public void ProgramCommandOpensProgrammingForTheSelectedLoggers()
        {
            AddLoggers("East", 0x3C4D);
            var shell = new ShellViewModel(new NoWindow());
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = ReadbackCommsViewModel.GetPage(null);
                page.BatchContext.Batches.Single().IsSelected = true;

                page.ProgramCommand.Command.Execute(null);

                var program = Assert.IsType<ProgramCommsViewModel>(shell.CurrentPage);
                Assert.Equal(0x3C4D, program.LoggerProgramList.Single().serial);
                Assert.Equal(0, program.SelectedConfig.guid);
            }
        }

        internal class NoWindow : IShellView
        {
            public SynchronizationContext Context { get { return null; } }
            public void Close() { }
        }
    }
}
