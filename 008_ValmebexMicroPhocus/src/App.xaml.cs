using System;
using System.Windows;
using System.Windows.Input;
using Valmebex.MicroPhocus.Application.ViewModels;

namespace Valmebex.MicroPhocus
{
    /// <summary>
    /// The program's start. The entry point (Main, generated from App.xaml) runs this App: it sets
    /// the data path, creates the main window with the shell view model, and starts the device
    /// manager; on exit it stops it.
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            SetDataPath();
            BusySpinner.Show = busy => Dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = busy ? Cursors.Wait : null));

            var window = new MainWindow();
            MainWindow = window;
            window.DataContext = new ShellViewModel(window);
            window.Show();

            StartDevices();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            StopDevices();
            base.OnExit(e);
        }

        /// <summary>
        /// Points the database at the data folder and brings it up to date (App.Database.cs).
        /// </summary>
        partial void SetDataPath();

        /// <summary>
        /// Starts and stops the comms-module manager (App.Device.cs).
        /// </summary>
        partial void StartDevices();

        partial void StopDevices();
    }
}
