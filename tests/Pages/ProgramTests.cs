/*
 * Drives the programming page, ProgramCommsViewModel, through its commands against CommsModule
 * devices built from JSON logger lists, with PageDatabase supplying the database. The checks cover
 * status messages, module traces and the configuration loaded back. Tests marked CommsFact need a
 * module; the two Fact tests check how the page opens without a default configuration and whether
 * it opens at all without a module. After ProgramCommand runs, each comms test waits on
 * DisplayCommsStatus before asserting, since programming finishes later than Execute returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Xunit;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// The programming page (ProgramCommsViewModel, as the readback page and the main menu open
    /// it) against the comms module stand-in.
    /// </summary>
    public class ProgramTests : PageDatabase
    {
        /// <summary>
        /// The module reaches one logger, 3C4D.
        /// </summary>
        private const string State = @"{""loggers"": [{""serial"": ""3C4D""}]}";

        private static void WaitForStatus(ProgramViewModel page)
        {
            // Waits for the page to show its comms status and fails with the message if it never
            // does.
            CommsModule.Assert(() => page.DisplayCommsStatus, "programming did not finish");
        }

        [CommsFact]
        public void ProgramSendsTheConfigurationAndLoadReadsItBack()
        {
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = new ProgramCommsViewModel(null);
                page.PermanentMode = true;
                page.Epoch1StartDate = new DateTime(2000, 1, 1, 3, 30, 0);
                page.DriveByVM.DriveByEnabled = true;

                page.ProgramCommand.Command.Execute(null);
                WaitForStatus(page);
                // The configuration name the page made for programming begins with "D".
                Assert.Equal("D", page.ConfigName.Substring(0, 1));
                Assert.StartsWith(Resources.sCommsDevice_Label + " - " + Resources.sConfigProgrammingSuccess, page.ProgramStatusMessage);

                // A second page loads from the module, so matching name, first epoch time and
                // drive-by show the configuration went out and came back.
                var loaded = new ProgramCommsViewModel(null);
                loaded.LoadCommand.Command.Execute(null);
                Assert.Equal(page.ConfigName, loaded.SelectedConfig.name);
                Assert.Equal(new TimeSpan(3, 30, 0), loaded.Epoch1StartDate.TimeOfDay);
                Assert.True(loaded.DriveByVM.DriveByEnabled);
            }
        }

        [CommsFact]
        public void ProgramWithLoggersProgramsTheModuleAndThen()
        {
            // Logger 3C4D is put in the database before the page is built for it.
            AddLoggers(null, 0x3C4D);
            using (var module = new CommsModule(State))
            {
                module.Connect();
                var page = new ProgramCommsViewModel(null, null, new List<LoggerViewModel> { new LoggerViewModel { Serial = 0x3C4D } });
                page.PermanentMode = true;

                page.ProgramCommand.Command.Execute(null);
                WaitForStatus(page);
                Assert.Contains(Resources.sLoggersLabel + " - " + Resources.sConfigProgrammingSuccess, page.ProgramStatusMessage);
                // The module trace records the TARGET command sent to the logger.
                Assert.Contains("< /TARGET=3C4D", module.Trace);
            }
        }

        [CommsFact]
        public void ProgramWithLoggersProgramsThemThroughEachModule()
        {
            AddLoggers(null, 0x3C4D, 0x5E6F);
            // Each module reaches one of the two loggers.
            using (var first = new CommsModule(State))
            using (var second = new CommsModule(@"{""loggers"": [{""serial"": ""5E6F""}]}", first.Folder, "0B-2C-3D"))
            {
                first.Connect();
                CommsModule.Assert(() => Device.Manager.ConnectedDevices.Count() == 2, "the second module was not found");
                var page = new ProgramCommsViewModel(null, null, new List<LoggerViewModel> { new LoggerViewModel { Serial = 0x3C4D }, new LoggerViewModel { Serial = 0x5E6F } });
                page.PermanentMode = true;
                // The readback that the connection started has targeted the logger already.
                int[] before = { first.Trace.Length, second.Trace.Length };

                page.ProgramCommand.Command.Execute(null);
                WaitForStatus(page);
                Assert.Contains("< /TARGET=3C4D", first.Trace.Substring(before[0]));
                Assert.Contains("< /TARGET=5E6F", second.Trace.Substring(before[1]));
                // Each logger is out of the other module's range.
                Assert.Contains(Resources.sLoggersLabel + " - " + Resources.sConfigProgrammingFailed, page.ProgramStatusMessage);
            }
        }

        [Fact]
        public void ProgrammingOpensWithoutADefaultConfiguration()
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                // With the guid-0 configuration gone, the page opens in modem mode rather than
                // permanent mode.
                db.Configurations.Remove(db.Configurations.Single(c => c.guid == 0));
                db.SaveChanges();
            }

            var page = new ProgramCommsViewModel(null);
            Assert.True(page.ModemMode);
            Assert.False(page.PermanentMode);
        }

        [Fact]
        public void ProgrammingDoesNotOpenWithoutAModule()
        {
            // The shell is built with the readback tests' view that has no window.
            var shell = new ShellViewModel(new ReadbackTests.NoWindow());
            var shown = shell.CurrentPage;

            // With no module connected, navigating to the page is refused and the shell keeps its
            // current page.
            Assert.False(Nav.Service.NavigateTo(new ProgramCommsViewModel(null), true));
            Assert.Same(shown, shell.CurrentPage);
        }
    }
}
