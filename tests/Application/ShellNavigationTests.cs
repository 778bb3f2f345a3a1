/*
 * Builds the shell view model on a window object whose synchronization context is null and whose
 * Close does nothing. It checks that the shell starts on the home page, follows or refuses pages
 * sent through the static Nav.Service, and answers mediator messages about navigation and group
 * selection. It also checks that the shell shows a dialog until one of the dialog's commands
 * closes it. Each test instance points DbAdapter at a fresh temporary folder and deletes that
 * folder on dispose. Messages that change shared state are undone in finally blocks.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Xunit;

namespace MicroPhocus.Tests.Application
{
    /// <summary>
    /// The shell view model as App creates it, with a main window stand-in that has no UI context,
    /// on a database in a temporary data folder.
    /// </summary>
    public class ShellNavigationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and database
        /// file.
        /// </summary>
        private readonly string m_Folder;

        public ShellNavigationTests()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), "mpshell-" + Guid.NewGuid().ToString("N"));
            // This is set before any adapter or shell is made, so every database opened during the
            // test lands in this folder.
            DbAdapter.SetDataPath(m_Folder);
        }

        public void Dispose()
        {
            // Pooled connections and handles held by finalizers are released first, so an open
            // database file cannot block the recursive delete.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        private class Window : IShellView
        {
            public SynchronizationContext Context { get { return null; } }
            public void Close() { }
        }

        private class TestPage : Page
        {
            /// <summary>
            /// PreNavigate returns Allow, so false makes the page refuse navigation. To and Away
            /// count how often each navigation callback runs.
            /// </summary>
            public bool Allow = true;
            public int To, Away;
            public override bool PreNavigate() { return Allow; }
            public override void OnNavigateTo() { To++; }
            public override void OnNavigateAway() { Away++; }
        }

        [Fact]
        public void StartsOnHomePageWithReportLinksAndShowsThePageNavigatedTo()
        {
            using (var db = DbAdapter.GetNewAdapter())
            {
                // One report row is stored before the shell exists, and the test then expects
                // exactly one hotlink, a DataViewHotlink.
                db.ReportDetails.Add(new ReportDetail { end_date = new DateTime(2024, 3, 1) });
                db.SaveChanges();
            }
            var shell = new ShellViewModel(new Window());
            Assert.IsType<HomePageViewModel>(shell.CurrentPage);
            Assert.IsType<DataViewHotlink>(Assert.Single(shell.Hotlinks));

            var first = new TestPage();
            var second = new TestPage();
            // Nav.Service is static, so it reaches the shell made above. Moving from first to
            // second calls first's OnNavigateAway once and each page's OnNavigateTo once.
            Assert.True(Nav.Service.NavigateTo(first, true));
            Assert.Same(first, shell.CurrentPage);
            Assert.True(Nav.Service.NavigateTo(second, true));
            Assert.Same(second, shell.CurrentPage);
            Assert.Equal(1, first.To);
            Assert.Equal(1, first.Away);
            Assert.Equal(1, second.To);
        }

        [Fact]
        public void RefusedPageKeepsTheCurrentPageAndCannotNavigateOnlyDisablesTheMenu()
        {
            var shell = new ShellViewModel(new Window());
            var shown = shell.CurrentPage;

            var refusing = new TestPage { Allow = false };
            // A false PreNavigate makes NavigateTo return false before OnNavigateTo runs, so the
            // shown page stays.
            Assert.False(Nav.Service.NavigateTo(refusing, true));
            Assert.Same(shown, shell.CurrentPage);
            Assert.Equal(0, refusing.To);

            // The map page posts CannotNavigate while it is made, before the menu navigates to it.
            var page = new TestPage();
            Mediator.PostMessage(MessageKeys.CannotNavigate);
            try
            {
                Assert.False(shell.MainMenu.ButtonsEnabled);
                // CannotNavigate only turns the menu buttons off; NavigateTo itself still
                // succeeds.
                Assert.True(Nav.Service.NavigateTo(page, true));
                Assert.Same(page, shell.CurrentPage);
            }
            finally
            {
                // This is posted in finally so that a failing assert does not leave the buttons
                // disabled.
                Mediator.PostMessage(MessageKeys.CanNavigate);
            }
            Assert.True(shell.MainMenu.ButtonsEnabled);
        }

        [Fact]
        public void SelectedGroupAnswersGetSelectedGroup()
        {
            var shell = new ShellViewModel(new Window());
            try
            {
                var group = new BatchDetail();
                // GetSelectedGroup writes the selected id into the BatchDetail passed as payload,
                // and -1 means nothing is selected.
                Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
                Assert.Equal(-1, group.batch_id);

                Mediator.PostMessage(MessageKeys.SelectedGroupChanged, 5);
                Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
                Assert.Equal(5, group.batch_id);
            }
            finally
            {
                // The selection outlives the test and the first assert expects -1, so it is reset
                // even when an assert fails.
                Mediator.PostMessage(MessageKeys.SelectedGroupChanged, -1);
            }
        }

        [Fact]
        public void DialogShowsUntilOneOfItsCommandsClosesIt()
        {
            var shell = new ShellViewModel(new Window());
            bool ran = false;
            var ok = new DialogCommand(DialogCommandType.Accept) { Command = new RelayCommand(p => ran = true) };

            // ShowDialog is static, and the shell takes up the new dialog as its Dialog.
            var dialog = DialogViewModel.ShowDialog("Header", "Text", new[] { ok });
            Assert.Same(dialog, shell.Dialog);

            // Executing the accept command runs the action it was given and also clears the
            // shell's dialog.
            ok.Command.Execute(null);
            Assert.True(ran);
            Assert.Null(shell.Dialog);
        }
    }
}
