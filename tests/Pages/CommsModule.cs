using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// Runs the comms module stand-in (stubs/CommsDevice/commsdevice.py) with a given state,
    /// published in a folder of its own that the USB stand-in reads (USBCLASS_DEVICE_DIR), and
    /// keeps the commands it received; a second module may be published in the same folder under
    /// another serial. The test process must run with LD_PRELOAD of
    /// stubs/CommsDevice/bin/libptyshim.so for Mono to open the pseudo-terminal.
    /// </summary>
    public sealed class CommsModule : IDisposable
    {
        private readonly Process m_Process;
        private readonly StringBuilder m_Trace = new StringBuilder();
        private readonly bool m_OwnsFolder;
        public string Folder { get; }

        public CommsModule(string stateJson, string folder = null, string serial = "0A-1B-2C")
        {
            m_OwnsFolder = folder == null;
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "mpcomms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string state = Path.Combine(Folder, serial + ".json");
            File.WriteAllText(state, stateJson);
            Environment.SetEnvironmentVariable("USBCLASS_DEVICE_DIR", Folder);
            string script = Path.Combine(RepoRoot(), "stubs", "CommsDevice", "commsdevice.py");
            m_Process = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" --serial {1} --publish \"{2}\" --state \"{3}\"", script, serial, Folder, state))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            m_Process.ErrorDataReceived += (s, e) => { lock (m_Trace) m_Trace.AppendLine(e.Data); };
            m_Process.BeginErrorReadLine();
            m_Process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// The commands the module received so far, one "&lt; COMMAND" line each.
        /// </summary>
        public string Trace
        {
            get { lock (m_Trace) return m_Trace.ToString(); }
        }

        /// <summary>
        /// Has the device manager find the module (as the program's start does).
        /// </summary>
        public void Connect()
        {
            StartDevices();
        }

        /// <summary>
        /// Starts the device manager as the program's start does and waits until it has found the
        /// module and the readback page (one per process) has ended the automatic readback that
        /// the connection starts, down to its last step, which asks the module again.
        /// </summary>
        public static void StartDevices()
        {
            var page = ReadbackCommsViewModel.GetPage(null);
            Assert(() => !page.Reading, "an earlier readback is still running");
            page.BatchContext.DeviceConnected = false;
            Device.Manager.Start();
            Assert(() => Device.Manager.isDeviceConnected, "the module was not found");
            Assert(() => page.BatchContext.DeviceConnected, "the automatic readback did not end");
        }

        /// <summary>
        /// Waits up to 20 s for a condition.
        /// </summary>
        public static void Assert(Func<bool> condition, string message)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed > TimeSpan.FromSeconds(20))
                    throw new TimeoutException(message);
                Thread.Sleep(50);
            }
        }

        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "CommsDevice")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
            return dir;
        }

        /// <summary>
        /// The module unpublishes itself and exits.
        /// </summary>
        public void Unplug()
        {
            m_Process.StandardInput.Close();
            if (!m_Process.WaitForExit(5000))
                m_Process.Kill();
        }

        public void Dispose()
        {
            Device.Manager.Stop(true);
            Assert(() => !Device.Manager.isDeviceConnected, "the module was not closed");
            if (!m_Process.HasExited)
                Unplug();
            m_Process.Dispose();
            if (!m_OwnsFolder)
                return;
            Environment.SetEnvironmentVariable("USBCLASS_DEVICE_DIR", null);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// A test that talks to the comms module stand-in: it runs only when the process was started
    /// with the pty shim preloaded (LD_PRELOAD=.../stubs/CommsDevice/bin/libptyshim.so), which Mono
    /// needs to open the stand-in's pseudo-terminal; otherwise it is reported as skipped.
    /// </summary>
    public sealed class CommsFactAttribute : Xunit.FactAttribute
    {
        public CommsFactAttribute()
        {
            if (!(Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("libptyshim"))
                Skip = "needs LD_PRELOAD=stubs/CommsDevice/bin/libptyshim.so";
        }
    }
}
