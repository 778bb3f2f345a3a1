/*
 * Builds the programming page's view models on a blank database and checks what they produce
 * without a module. The tests cover the drive-by day mask read from and written back to a stored
 * configuration, and the default configuration. They also cover the broadcast settings each
 * communication mode saves, and the status shown when programming fails on an empty modem port. A
 * new ProgramCommsViewModel opens in modem mode, so each test sets SmsMode or PermanentMode
 * itself.
 */
using System;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Xunit;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// What the programming page builds from its settings (no module needed to build it).
    /// </summary>
    public class ProgramRulesTests : PageDatabase
    {
        [Fact]
        public void DriveByDaysComeFromTheStoredMaskAndGoBackIntoIt()
        {
            // The mask 0x41 has two bits set; the assertions expect Sunday and Saturday to read 1
            // and Wednesday to read 0.
            var config = new Configuration
            {
                DrivebyConfiguration = new DrivebyConfiguration { id = 2, days = 0x41, interval = 10, enabled = true, start_time = new DateTime(2000, 1, 1, 9, 0, 0), end_time = new DateTime(2000, 1, 1, 11, 0, 0) }
            };
            var driveBy = new DriveByViewModel(config);

            Assert.True(driveBy.DriveByEnabled);
            Assert.Equal(1, driveBy.DriveByDays[Resources.sSunday]);
            Assert.Equal(1, driveBy.DriveByDays[Resources.sSaturday]);
            Assert.Equal(0, driveBy.DriveByDays[Resources.sWednesday]);
            // Setting Wednesday to 1 adds 0x08 to the mask: 0x41 | 0x08 = 0x49.
            driveBy.SetDay(Resources.sWednesday, 1);
            Assert.Equal(0x49, driveBy.GetDriveByDays());
        }

        [Fact]
        public void TheDefaultConfigurationOpensWithDriveByOff()
        {
            var page = new ProgramCommsViewModel(null);

            // The default configuration has guid 0 and cannot be deleted.
            Assert.Equal(0, page.SelectedConfig.guid);
            Assert.False(page.CanDeleteConfig);
            Assert.False(page.DriveByVM.DriveByEnabled);
            Assert.Equal(0, page.DriveByVM.GetDriveByDays());
        }

        [Fact]
        public void ModemAndSmsSettingsBecomeTheBroadcastConfiguration()
        {
            // The page opens in modem mode.
            var page = new ProgramCommsViewModel(null);
            page.ModemVM.HostNumber = "0123";
            page.ModemVM.Port = "8080";

            Configuration modem = page.SaveConfig();
            Assert.StartsWith("M", modem.name);
            Assert.Equal("0123", modem.BroadcastConfiguration.host_phone);
            // An alarm number left unset is saved as a single space, not as an empty string.
            Assert.Equal(" ", modem.BroadcastConfiguration.alarm_phone);
            // The port text "8080" is parsed into the integer port.
            Assert.Equal(8080, modem.BroadcastConfiguration.port);
            Assert.True(modem.BroadcastConfiguration.http_checked);

            page = new ProgramCommsViewModel(null);
            page.SmsMode = true;
            Configuration sms = page.SaveConfig();
            // SMS mode saves a broadcast type and transmission length of its own and clears
            // http_checked, which modem mode sets.
            Assert.Equal(80, sms.BroadcastConfiguration.type);
            Assert.Equal(7, sms.BroadcastConfiguration.transmission_length);
            Assert.False(sms.BroadcastConfiguration.http_checked);

            page = new ProgramCommsViewModel(null);
            page.PermanentMode = true;
            // Permanent mode saves no broadcast configuration at all.
            Assert.Null(page.SaveConfig().BroadcastConfiguration);
        }

        [Fact]
        public void SmsModeTurnsTheModemOffAndNamesTheConfigurationP()
        {
            // The page opens in modem mode.
            var page = new ProgramCommsViewModel(null);
            // Switching to SMS turns the modem off, and the saved name starts with "P" instead of
            // modem mode's "M".
            page.SmsMode = true;

            Assert.False(page.ModemVM.ModemEnabled);
            Assert.StartsWith("P", page.SaveConfig().name);
        }

        [Fact]
        public void ProgramWithAnEmptyModemPortReportsTheFailure()
        {
            var page = new ProgramCommsViewModel(null);
            page.ModemVM.Port = "";

            // With an empty port, programming reports the failure through the status message
            // instead of throwing.
            page.ProgramCommand.Command.Execute(null);
            Assert.True(page.DisplayCommsStatus);
            Assert.StartsWith(Resources.sConfigProgrammingFailed, page.ProgramStatusMessage);
        }
    }
}
