/*
 * Checks the main menu that ShellViewModel builds: its commands switch the shell's current page,
 * and the labels and tooltips its views show are non-empty resources. Each test gets its own
 * temporary data folder, set through DbAdapter.SetDataPath in the constructor and deleted in
 * Dispose.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Xunit;

namespace MicroPhocus.Tests.Application
{
    /// <summary>
    /// The main menu the shell creates: its commands navigate the shell.
    /// </summary>
    public class MainMenuNavigationTests : IDisposable
    {
        /// <summary>
        /// A shell view with no synchronization context and a Close that does nothing; it is all
        /// the shell needs from its view here.
        /// </summary>
        private class Window : IShellView
        {
            public SynchronizationContext Context { get { return null; } }
            public void Close() { }
        }

        private readonly string m_Folder;

        public MainMenuNavigationTests()
        {
            // A new GUID per instance makes the folder unique, and xUnit builds a new instance for
            // each test, so no two tests share data files.
            m_Folder = Path.Combine(Path.GetTempPath(), "mpmenu-" + Guid.NewGuid().ToString("N"));
            DbAdapter.SetDataPath(m_Folder);
        }

        public void Dispose()
        {
            // Pooled SQLite connections and any awaiting finalization are released first, so their
            // files are closed before the folder is deleted.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void MenuCommandsShowTheirPages()
        {
            var shell = new ShellViewModel(new Window());
            Assert.True(shell.MainMenu.ButtonsEnabled);

            shell.MainMenu.CommsDevice.Execute(null);
            Assert.IsType<ReadbackCommsViewModel>(shell.CurrentPage);

            shell.MainMenu.About.Execute(null);
            Assert.IsType<AboutViewModel>(shell.CurrentPage);
        }

        [Fact]
        public void MenuAndHomePageTextsAreInTheResources()
        {
            // The labels and tooltips MainMenuView and HomePageView show.
            string[] texts =
            {
                Resources.sCommsDevice_Label, Resources.sCommsDeviceDescription, Resources.sCreateDataView_Label,
                Resources.sCreateDataViewDescription, Resources.sGroup, Resources.sViewMap_Label,
                Resources.sViewMapDescription, Resources.sSound_Label, Resources.sSound_Description, Resources.sRemote,
                Resources.sSettings, Resources.sAbout_Label, Resources.sHome, Resources.sHomeMessage
            };
            // Assert.All checks every text and reports all the null or empty ones, not just the
            // first.
            Assert.All(texts, text => Assert.False(string.IsNullOrEmpty(text)));
        }
    }
}
