/*
 * Builds epochs dated relative to today, opens a SoundViewModel over them and checks which loggers
 * and recordings it lists and how the group filter narrows them. It also checks how the play,
 * pause and stop commands follow the shared AudioEngine. AudioEngine.Instance is one object for
 * all tests, so Dispose stops and resets it before the data folder is removed.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Xunit;

namespace MicroPhocus.Tests.Reports
{
    /// <summary>
    /// The sound page: the loggers with recordings in its 21 days, by group, and the player's
    /// buttons.
    /// </summary>
    public class SoundTests : ReportDatabase
    {
        public override void Dispose()
        {
            // Resets the shared engine so the next test starts with no open recording, before the
            // base class deletes the folder.
            AudioEngine.Instance.StopAndReset();
            base.Dispose();
        }

        [Fact]
        public void ListsRecordingsInRangeByShownStartAndFiltersByGroup()
        {
            DateTime today = DateTime.Now.Date;
            using (var db = DbAdapter.GetNewAdapter())
            {
                var a = new Logger { serial = 0x10 };
                // Yesterday at 09:00 with a 45-minute duration; the page shows it starting at
                // 09:45, which is the start plus the duration.
                var later = NewEpoch(today.AddDays(-1).AddHours(9), 1, 20);
                later.sound_file = "later.wav";
                later.duration = 45 * 60;
                var earlier = NewEpoch(today.AddDays(-3).AddHours(9), 1, 20);
                earlier.sound_file = "earlier.wav";
                a.Epoches.Add(later);
                a.Epoches.Add(earlier);
                // This epoch has no sound file, so it is not listed even though it is in range.
                a.Epoches.Add(NewEpoch(today.AddDays(-2), 1, 20));
                var b = new Logger { serial = 0x20 };
                var bSound = NewEpoch(today.AddDays(-2).AddHours(9), 1, 20);
                bSound.sound_file = "b.wav";
                b.Epoches.Add(bSound);
                var c = new Logger { serial = 0x30 };
                // Thirty days back, outside the page's 21 days, so logger 0x30 is not listed.
                var old = NewEpoch(today.AddDays(-30), 1, 20);
                old.sound_file = "old.wav";
                c.Epoches.Add(old);
                db.Loggers.Add(a);
                db.Loggers.Add(b);
                db.Loggers.Add(c);
                var group = new BatchDetail { description = "North" };
                // Only logger 0x10 is in the group, so choosing North leaves it alone in the list.
                group.Loggers.Add(a);
                db.BatchDetails.Add(group);
                db.SaveChanges();
            }

            var vm = new SoundViewModel(null);
            try
            {
                Assert.Equal(new long[] { 0x10, 0x20 }, vm.LoggerCollection.Select(l => l.Serial).OrderBy(s => s));
                var epochs = vm.LoggerCollection.Single(l => l.Serial == 0x10).EpochList;
                // Listed oldest first: the recording from three days ago comes before yesterday's.
                Assert.Equal(new[] { "earlier.wav", "later.wav" }, epochs.Select(e => e.SoundFilePath));
                Assert.Equal(today.AddDays(-1).AddHours(9).AddMinutes(45), epochs[1].StartDate);

                vm.SelectedGroup = "North";
                Assert.Equal(0x10, Assert.Single(vm.LoggerCollection).Serial);
            }
            finally
            {
                // Put back to the select entry whatever the assertions did.
                vm.SelectedGroup = Resources.sSelectText;
            }
        }

        [Fact]
        public void PlayPauseAndStopDriveTheOpenRecording()
        {
            string wav = Path.Combine(m_Folder, "epoch.wav");
            // At 8000 Hz, 16-bit mono, each sample takes 2 bytes, so 16000 bytes of silence make
            // one second.
            using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
            {
                writer.Write(new byte[16000], 0, 16000);
            }
            var vm = new SoundViewModel(null);
            // No file is open yet, so Play is disabled.
            Assert.False(vm.PlayCommand.CanExecute(null));

            // What choosing a recording does once its file is found.
            AudioEngine.Instance.OpenFile(wav);
            Assert.True(vm.PlayCommand.CanExecute(null));
            Assert.False(vm.PauseCommand.CanExecute(null));

            vm.PlayCommand.Execute(null);
            Assert.False(vm.CanPlay);
            Assert.True(vm.PauseCommand.CanExecute(null));
            Assert.True(vm.StopCommand.CanExecute(null));

            // Moves to 8000 bytes, halfway through the one-second file.
            AudioEngine.Instance.ActiveStream.Position = 8000;
            vm.PauseCommand.Execute(null);
            Assert.True(vm.CanPlay);
            // Pause keeps the position; Stop below rewinds to 0 and disables itself.
            Assert.Equal(8000, AudioEngine.Instance.ActiveStream.Position);

            vm.StopCommand.Execute(null);
            Assert.Equal(0, AudioEngine.Instance.ActiveStream.Position);
            Assert.True(vm.PlayCommand.CanExecute(null));
            Assert.False(vm.StopCommand.CanExecute(null));

            // Changing the page's dates closes the recording.
            vm.EndDate = DateTime.Now;
            Assert.Null(AudioEngine.Instance.ActiveStream);
            Assert.False(vm.PlayCommand.CanExecute(null));
        }

        [Fact]
        public void AGroupNoLongerStoredListsAllLoggers()
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                var a = new Logger { serial = 0x10 };
                var epoch = NewEpoch(DateTime.Now.Date.AddDays(-1), 1, 20);
                epoch.sound_file = "a.wav";
                a.Epoches.Add(epoch);
                db.Loggers.Add(a);
                db.SaveChanges();
            }

            var vm = new SoundViewModel(null);
            try
            {
                // A group name that no group in the database has.
                vm.SelectedGroup = "Removed";
                Assert.Equal(0x10, Assert.Single(vm.LoggerCollection).Serial);
            }
            finally
            {
                vm.SelectedGroup = Resources.sSelectText;
            }
        }
    }
}
