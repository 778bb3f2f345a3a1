using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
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
        private const string State = @"{""loggers"": [{""serial"": ""3C4D""}]}";

        private static void WaitForStatus(ProgramViewModel page)
        {
            // The page shows its comms status only once programming has ended.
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
                // In permanent mode the configuration name starts with "D".
                Assert.Equal("D", page.ConfigName.Substring(0, 1));
                Assert.StartsWith(Resources.sCommsDevice_Label + " - " + Resources.sConfigProgrammingSuccess, page.ProgramStatusMessage);

                // A second page reads the configuration back from the module. It must match what
                // the first page sent.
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
            // The logger must be stored for the page to program it.
            AddLoggers(null, 0x3C4D);
            using (var module = new CommsModule(State))
            {
                module.Connect();
                // The page is given the logger to program. After the module itself, the logger is
                // targeted and reports its own result.
                var page = new ProgramCommsViewModel(null, null, new List<LoggerViewModel> { new LoggerViewModel { Serial = 0x3C4D } });
                page.PermanentMode = true;

                page.ProgramCommand.Command.Execute(null);
                WaitForStatus(page);
                Assert.Contains(Resources.sLoggersLabel + " - " + Resources.sConfigProgrammingSuccess, page.ProgramStatusMessage);
                Assert.Contains("< /TARGET=3C4D", module.Trace);
            }
        }

        [Fact]
        public void ProgrammingDoesNotOpenWithoutAModule()
        {
            var shell = new ShellViewModel(new ReadbackTests.NoWindow());
            var shown = shell.CurrentPage;

            // Without a connected module, navigation is refused and the shown page stays.
            Assert.False(Nav.Service.NavigateTo(new ProgramCommsViewModel(null), true));
            Assert.Same(shown, shell.CurrentPage);
        }
    }
}
