/*
 * Exercises the comms module client against a python device process over a pseudo-terminal,
 * started for each test by StandInDevice and ended when it is disposed. The tests cover finding
 * the module by USB ids and serial, and the attach and remove events. They also cover opening and
 * closing the port, result lines with key values and records, timeouts and retries. Payload
 * writes, flash page reads and bulk download progress are checked too. What the device received is
 * checked through StandInDevice.Received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valmebex.Phocus.PhocusComms;
using Xunit;

namespace MicroPhocus.Tests.Comms
{
    /// <summary>
    /// The comms module client through a real serial exchange with the device stand-in.
    /// </summary>
    public class CommsModuleTests
    {
        /// <summary>
        /// Builds one flash page whose byte i is (i * 7 + seed) cut to a byte. With seed 3, index 0
        /// is 3, index 1 is 10, and index 37 is 262 - 256 = 6.
        /// </summary>
        private static byte[] Page(int seed)
        {
            return Enumerable.Range(0, CommsModule.DF_PAGE_SIZE).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        [Fact]
        public void FindsTheModuleAndItsPortBySerial()
        {
            using (StandInDevice device = new StandInDevice())
            {
                // Single() fails the test if the USB ids match anything other than the one device.
                DeviceEventArgs found = CommsModule.FindCommsModules(CommsModule.COMMS_VID, CommsModule.COMMS_PID).Single();
                Assert.Equal(StandInDevice.Serial, found.DeviceSerial);
                Assert.Equal(device.Port, found.CommsPort);
                Assert.Equal(device.Port, CommsModule.FindComPortBySerial(CommsModule.COMMS_VID, CommsModule.COMMS_PID, StandInDevice.Serial));
                // A serial the device does not publish gives an empty string, not null.
                Assert.Equal(string.Empty, CommsModule.FindComPortBySerial(CommsModule.COMMS_VID, CommsModule.COMMS_PID, "0A-1B-2D"));
            }
        }

        [Fact]
        public void RaisesAttachAndRemoveWithTheSerial()
        {
            string attached = null, removed = null;
            EventHandler<DeviceEventArgs> onAttach = (s, e) => attached = e.DeviceSerial;
            EventHandler<DeviceEventArgs> onRemove = (s, e) => removed = e.DeviceSerial;
            // The events are static, so the finally block removes these handlers and clears the
            // USB handlers, which keeps them from firing in later tests.
            CommsModule.USBDeviceAttached += onAttach;
            CommsModule.USBDeviceRemoved += onRemove;
            try
            {
                using (StandInDevice device = new StandInDevice())
                {
                    // Registering after the device is published: only later changes raise events.
                    Assert.True(CommsModule.RegisterForDeviceChange(IntPtr.Zero));
                    device.Unplug();
                    // The event arrives on another thread, so WaitFor polls for it.
                    Assert.True(StandInDevice.WaitFor(() => removed != null));
                    Assert.Equal(StandInDevice.Serial, removed);
                    Assert.Null(attached);
                }
                using (StandInDevice device = new StandInDevice())
                {
                    // A new device that publishes itself after registration raises the attach
                    // event with the same serial.
                    Assert.True(StandInDevice.WaitFor(() => attached != null));
                    Assert.Equal(StandInDevice.Serial, attached);
                }
            }
            finally
            {
                CommsModule.ClearUSBHandlers();
                CommsModule.USBDeviceAttached -= onAttach;
                CommsModule.USBDeviceRemoved -= onRemove;
            }
        }

        [Fact]
        public void OpensAndClosesThePort()
        {
            using (StandInDevice device = new StandInDevice())
            {
                // Module() builds the client on the device's port and serial and keeps it, so
                // Dispose can close its port.
                CommsModule module = device.Module();
                Assert.True(module.OpenCOM());
                Assert.True(module.IsOpen());
                module.CloseCOM();
                Assert.False(module.IsOpen());
                // Closing forgets the port, so it cannot be reopened until it is set again.
                Assert.False(module.OpenCOM());
                module.SetComport(device.Port);
                Assert.True(module.OpenCOM());
            }
        }

        [Fact]
        public void ExecuteCommandReadsKeyValuesAndTheResultLine()
        {
            // The state JSON seeds one record for recread. Without it recread reports no data, as
            // the next test shows.
            using (StandInDevice device = new StandInDevice("{\"records\": [{\"REC LOGGER ID\": \"1234\", \"TIME\": \"12:30\"}]}"))
            {
                CommsModule module = device.Module();
                // The name is written under the lower-case key name and read back under NAME.
                Assert.True(module.ExecuteCommand("cfgwrite=name,Main Street").Success);

                CommsResult result = module.ExecuteCommand("cfgread");
                Assert.Equal(ResultCodes.OK, result.result_code);
                Assert.Equal("*200 OK", result.result_line);
                Assert.Equal("Main Street", result.ResultData["NAME"]);

                // A '%' line is kept as a line but is not a parameter, even with a ':' in it; a
                // value keeps any later ':'.
                result = module.ExecuteCommand("recread");
                Assert.True(result.Success);
                Assert.Equal(new[] { "REC LOGGER ID", "TIME" }, result.parameter);
                // FindParam is given lower case and still finds TIME, and its index picks the
                // matching entry of data.
                Assert.Equal("12:30", result.data[result.FindParam("time")]);
                Assert.StartsWith("%", result.line[0]);
            }
        }

        [Fact]
        public void FailingResultCodeIsReportedAndDescribed()
        {
            using (StandInDevice device = new StandInDevice())
            {
                CommsModule module = device.Module();
                // The device refuses this parameter, so Success is false and both the code and its
                // text are taken from the *205 line.
                CommsResult result = module.ExecuteCommand("cfgread=serial");
                Assert.False(result.Success);
                Assert.Equal(ResultCodes.PARAM_BAD, result.result_code);
                Assert.Equal("parameter bad", result.ResultDescription());
                // DisplayResult leaves result_line as the device sent it, as the next assert
                // checks.
                result.DisplayResult();
                Assert.Equal("*205 PARAM BAD", result.result_line);

                // This device was started without state JSON, so it has no records to read.
                result = module.ExecuteCommand("recread");
                Assert.Equal(ResultCodes.PHSCMD_ERR_NO_DATA, result.result_code);
                Assert.Equal("no log", result.ResultDescription());
            }
        }

        [Fact]
        public void EveryResultCodeHasADescription()
        {
            // Enum.GetValues walks every declared code, so a code added without a description
            // fails here.
            foreach (ResultCodes code in Enum.GetValues(typeof(ResultCodes)))
                Assert.NotNull(new CommsResult { result_code = code }.ResultDescription());
        }

        [Fact]
        public void SilentDeviceTimesOut()
        {
            using (StandInDevice device = new StandInDevice())
            {
                CommsModule module = device.Module();
                Assert.True(module.OpenCOM());
                // SIGSTOP freezes the process, so the 300 ms wait ends with no reply. The device
                // is resumed straight after the call so that later commands and unplugging can
                // reach it.
                device.Pause(true);
                CommsResult result = module.ExecuteCommand("cfgread", 300);
                device.Pause(false);
                Assert.Equal(ResultCodes.COM_TIMEOUT, result.result_code);
            }
        }

        [Fact]
        public void RetriesSendTheCommandUpToThreeTimesUntilOk()
        {
            using (StandInDevice device = new StandInDevice())
            {
                CommsModule module = device.Module();
                // An unknown command never succeeds, so it is sent three times and the last code
                // is returned. cfgclear succeeds on its first send.
                Assert.Equal(ResultCodes.UNKNOWN_COMMAND, module.ExecuteCommandWithRetries("nosuch", 1000).result_code);
                Assert.True(module.ExecuteCommandWithRetries("cfgclear", 1000).Success);
                // Received fills from stderr on another thread, so the test waits for four
                // commands. Empty received lines are dropped before comparing.
                Assert.True(StandInDevice.WaitFor(() => device.Received.Length >= 4));
                Assert.Equal(new[] { "nosuch", "nosuch", "nosuch", "cfgclear" }, device.Received.Where(c => c != "").ToArray());
            }
        }

        [Fact]
        public void PayloadSentOnTildeReadsBackAsAFlashPage()
        {
            using (StandInDevice device = new StandInDevice())
            {
                CommsModule module = device.Module();
                byte[] page = Page(3);
                // Ten filler bytes come before the page. With offset 10 and the page length, only
                // the page is sent, which reading it back proves.
                byte[] buffer = new byte[10].Concat(page).ToArray();
                Assert.True(module.ExecuteCommand("dfwrite=5", 2000, buffer, 10, page.Length).Success);

                byte[] read = new byte[CommsModule.DF_PAGE_SIZE];
                CommsResult result = module.DownloadDFPage(5, ref read);
                Assert.True(result.Success);
                Assert.Equal(page, read);

                // Without a payload the call returns as soon as the device asks for one.
                Assert.Equal(ResultCodes.WAITING_FOR_DATA, module.ExecuteCommand("dfwrite=6").result_code);
            }
        }

        [Fact]
        public void DownloadBulkReceivesEveryBasePage()
        {
            using (StandInDevice device = new StandInDevice())
            {
                CommsModule module = device.Module();
                List<double> progress = new List<double>();
                // Record.Exception stops an exception from failing the test, so the sent command
                // and the progress are still checked.
                Exception error = Record.Exception(() => module.DownloadBulk(0, 280, p => progress.Add(p)));

                Assert.Contains("cordatarange=0,280", device.Received);
                // One report per page received, then 100.
                Assert.Equal(Enumerable.Range(0, 280).Select(p => p / 280.0 * 100).Concat(new[] { 100.0 }), progress);
                // The unpack that follows first waits on the WPF dispatcher, which Mono does not have
                // (the tests' PresentationFramework stand-in has no Application either).
                if (error != null)
                    Assert.True(error is FileNotFoundException || error is TypeLoadException, error.ToString());
            }
        }
    }
}
