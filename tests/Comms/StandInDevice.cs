/*
 * Runs the python device script as a child process for one test and gives the test its port, a
 * CommsModule on that port and the commands the device received. The constructor passes the
 * publish folder through an environment variable and reads the port from the child's first output
 * line. Received commands come back as stderr lines that start with "< ". Pause sends stop and
 * continue signals and Unplug closes the child's input. Dispose calls these in the order needed to
 * end a child that is still frozen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Valmebex.Phocus.PhocusComms;

namespace MicroPhocus.Tests.Comms
{
    /// <summary>
    /// Starts the comms device stand-in (stubs/CommsDevice/commsdevice.py) on a pseudo-terminal and
    /// points the USB stand-in at the folder it publishes to. Disposing unplugs it and cleans up.
    /// </summary>
    public sealed class StandInDevice : IDisposable
    {
        public const string Serial = "0A-1B-2C";

        private readonly Process m_Process;
        private readonly string m_Dir;
        private readonly List<string> m_Received = new List<string>();
        private CommsModule m_Module;

        public string Port { get; private set; }

        public StandInDevice(string stateJson = null)
        {
            // The pty shim must be preloaded into the test process; without it the constructor
            // stops with instructions instead of failing later.
            if ((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").IndexOf("libptyshim.so", StringComparison.Ordinal) < 0)
                throw new InvalidOperationException("Run the tests with LD_PRELOAD=<repo>/stubs/CommsDevice/bin/libptyshim.so (build.sh does).");

            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders from the test binaries until the script is found.
            while (!File.Exists(Path.Combine(root, "stubs", "CommsDevice", "commsdevice.py")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            m_Dir = Path.Combine(Path.GetTempPath(), "commsdevice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Dir);
            // The variable is process-wide, and Dispose sets it back to null.
            Environment.SetEnvironmentVariable("USBCLASS_DEVICE_DIR", m_Dir);
            string args = "\"" + Path.Combine(root, "stubs", "CommsDevice", "commsdevice.py") + "\" --serial " + Serial + " --publish \"" + m_Dir + "\"";
            if (stateJson != null)
            {
                File.WriteAllText(Path.Combine(m_Dir, "state.json"), stateJson);
                args += " --state \"" + Path.Combine(m_Dir, "state.json") + "\"";
            }

            ProcessStartInfo info = new ProcessStartInfo("python3", args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The shim is kept out of the python child; only this process preloads it.
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            m_Process = Process.Start(info);
            // The handler runs on a reader thread, hence the lock. Only lines starting with "< "
            // are commands, and they are stored without that prefix.
            m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("< ")) lock (m_Received) m_Received.Add(e.Data.Substring(2)); };
            m_Process.BeginErrorReadLine();
            // The child's first stdout line is the port. Null or empty means the child ended
            // before giving one.
            Port = m_Process.StandardOutput.ReadLine();
            if (string.IsNullOrEmpty(Port))
                throw new InvalidOperationException("the device stand-in did not start");
        }

        /// <summary>The commands the device has received so far.</summary>
        public string[] Received
        {
            // Returns a copy taken under the lock, so callers can enumerate it while lines keep
            // arriving.
            get { lock (m_Received) return m_Received.ToArray(); }
        }

        /// <summary>A CommsModule on this device, as the program's Device layer makes one.</summary>
        public CommsModule Module()
        {
            return m_Module = new CommsModule(Port, Serial);
        }

        /// <summary>Freezes (true) or resumes (false) the device, which then stops answering.</summary>
        public void Pause(bool pause)
        {
            // Runs the kill command with the child's process id, so it needs a Unix-like system,
            // and waits for kill to finish.
            Process.Start("kill", (pause ? "-STOP " : "-CONT ") + m_Process.Id).WaitForExit();
        }

        /// <summary>The device unpublishes itself and exits.</summary>
        public void Unplug()
        {
            // Closing standard input tells the device to unpublish and exit. If it has not exited
            // after five seconds, it is killed.
            m_Process.StandardInput.Close();
            if (!m_Process.WaitForExit(5000))
                m_Process.Kill();
        }

        public void Dispose()
        {
            if (m_Module != null)
                m_Module.CloseCOM();
            if (!m_Process.HasExited)
            {
                // A stopped child cannot react to its input closing, so it is resumed first.
                Pause(false);
                Unplug();
            }
            m_Process.Dispose();
            Environment.SetEnvironmentVariable("USBCLASS_DEVICE_DIR", null);
            Directory.Delete(m_Dir, true);
        }

        /// <summary>Waits up to fifteen seconds for a condition.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Polls every 50 ms for up to 15 s. The final check after the loop lets a condition
            // met right at the deadline count.
            while (!condition() && sw.ElapsedMilliseconds < 15000)
                Thread.Sleep(50);
            return condition();
        }
    }
}
