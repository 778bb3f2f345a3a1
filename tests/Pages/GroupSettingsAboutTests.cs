/*
 * Drives the groups, settings and about view models against the blank per-test database from
 * PageDatabase. The group test creates a group, moves loggers between the source and group lists
 * by selection, and checks that the readback page's batch list sees the result. It then deletes
 * the group, and the loggers stay stored. The settings test blocks and then allows a data path
 * change through Mediator messages, and watches the toasts through a registered sink. It puts the
 * path and the settings files back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeneralSettings;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM.Messaging;
using Xunit;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// The groups, settings and about pages on a temporary database.
    /// </summary>
    public class GroupSettingsAboutTests : PageDatabase
    {
        [Fact]
        public void GroupsAreMadeFilledEmptiedAndDeleted()
        {
            // The three loggers have no group, so all of them start in the source list.
            AddLoggers(null, 0x10, 0x20, 0x30);
            var page = new GroupViewModel(null);
            page.NewGroupName = "North";
            page.CreateGroupCommand.Command.Execute(null);
            Assert.Equal("North", page.SelectedGroup.description);
            Assert.Equal(3, page.SourceLoggers.Count);

            // Every logger but 0x20 is selected, so adding moves 0x10 and 0x30 and leaves 0x20 as
            // the only source logger.
            page.SourceLoggers.Where(l => l.Serial != 0x20).ToList().ForEach(l => l.IsSelected = true);
            page.AddToGroupCommand.Command.Execute(null);
            Assert.Equal(new long[] { 0x10, 0x30 }, page.GroupLoggers.Select(l => l.Serial));
            Assert.Equal(new long[] { 0x20 }, page.SourceLoggers.Select(l => l.Serial));

            // The first group logger is 0x10, following the order asserted above, so only 0x30
            // stays in the group.
            page.GroupLoggers.First().IsSelected = true;
            page.RemoveFromGroupCommand.Command.Execute(null);

            // The readback page lists the group with what is left in it.
            var batches = new BatchViewModel(null);
            batches.GetAllBatches();
            var group = Assert.Single(batches.Batches);
            Assert.Equal("North", group.DisplayName);
            Assert.Equal(new long[] { 0x30 }, group.Loggers.Select(l => l.Serial));
            group.IsSelected = true;
            Assert.Equal(new long[] { 0x30 }, batches.SelectedBatchLoggers.Select(l => l.Serial));

            // Deleting the group removes only the group: all three loggers are still in the
            // database afterwards.
            page.DeleteGroupCommand.Command.Execute(null);
            Assert.Empty(page.Groups);
            using (var db = DbAdapter.GetNewAdapter())
                Assert.Equal(3, db.Loggers.Count());
        }

        [Fact]
        public void SettingsMoveTheDataPathOnlyWhileNothingHoldsIt()
        {
            // Saving writes the user's settings files; they are put back as they were afterwards.
            var files = new UserSettingsFiles();
            var toasts = new Toasts();
            string saved = LocationSettings.GetCurrentPhocusDBPath();
            string other = Path.Combine(m_Folder, "moved");
            try
            {
                var page = new SettingsViewModel(null);
                // While CannotUpdateDataPath is in effect, Save keeps the old path, puts it back
                // into the page's DataPath and shows no toast.
                Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);
                page.DataPath = other;
                page.SaveCommand.Command.Execute(null);
                Assert.Equal(saved, LocationSettings.GetCurrentPhocusDBPath());
                Assert.Equal(saved, page.DataPath);
                Assert.Empty(toasts.Shown);

                Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
                page.DataPath = other;
                page.SaveCommand.Command.Execute(null);
                Assert.Equal(other, LocationSettings.GetCurrentPhocusDBPath());
                Assert.Equal(new[] { Resources.sSettingsSaved }, toasts.Shown);
                using (var db = DbAdapter.GetNewAdapter())
                    Assert.Equal(0, db.Loggers.Count());
                // After the move, the adapter opens a new, empty database file in the new folder.
                Assert.True(File.Exists(Path.Combine(other, "MicroPhocusDB.sl3")));
            }
            finally
            {
                // Allowing path changes again in finally means a failed assertion cannot leave
                // later tests blocked by the earlier CannotUpdateDataPath message.
                Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
                LocationSettings.SetDBPath(saved);
                files.Dispose();
            }
        }

        /// <summary>
        /// The toasts shown while it lives.
        /// </summary>
        private class Toasts
        {
            public readonly List<string> Shown = new List<string>();
            /// <summary>
            /// Registering with the Mediator routes each posted ShowToast message to the sink below
            /// for as long as this object lives.
            /// </summary>
            public Toasts() { Mediator.Register(this); }
            [MediatorMessageSink(MessageKeys.ShowToast)]
            public void ShowToast(Toast toast) { Shown.Add(toast.DisplayName); }
        }

        [Fact]
        public void AboutShowsTheDatabaseVersion()
        {
            var page = new AboutViewModel(null);

            Assert.Equal("1.0.0.0", page.DatabaseVersion);
        }
    }
}
