// Stands in for the Windows USB enumeration library USBClassLibrary (USBClass), with only the members
// Valmebex.Phocus.PhocusComms calls. The "USB devices" are those the comms device stand-in
// (stubs/CommsDevice) publishes: one file "<serial>.device" per device in the folder named by the
// environment variable USBCLASS_DEVICE_DIR (default: <temp>/usbclass-devices), holding the device
// instance path (USB\VID_16C0&PID_0433\<serial>) on its first line and its serial port on the second.
// A device is attached while its file exists; attach/remove events are raised when files appear or go.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace USBClassLibrary
{
    public class USBClass
    {
        #region Types

        public class DeviceProperties
        {
            public string DeviceInstancePath;
            public string COMPort;
        }

        public class USBDeviceEventArgs : EventArgs
        {
            public string DeviceName { get; set; }
        }

        #endregion

        #region Fields

        public const string DeviceDirSetting = "USBCLASS_DEVICE_DIR";

        private static readonly object m_Lock = new object();
        private static HashSet<string> m_Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static Timer m_Poll;

        public static event EventHandler<USBDeviceEventArgs> USBDeviceAttached;
        public static event EventHandler<USBDeviceEventArgs> USBDeviceRemoved;

        #endregion

        #region Device change

        /// <summary>
        /// With register true, watches the published devices (every 250 ms) and raises the attach and
        /// remove events for changes from now on; with false, stops watching.
        /// </summary>
        public static bool RegisterForDeviceChange(bool register, IntPtr hRecipient)
        {
            lock (m_Lock)
            {
                if (m_Poll != null)
                {
                    m_Poll.Dispose();
                    m_Poll = null;
                }
                if (register)
                {
                    m_Known = new HashSet<string>(ReadDevices().Select(d => d.DeviceInstancePath), StringComparer.OrdinalIgnoreCase);
                    m_Poll = new Timer(_ => CheckForChanges(), null, 250, 250);
                }
            }
            return true;
        }

        /// <summary>
        /// The window's messages arrive here; a device change is looked for at once.
        /// </summary>
        public static void ProcessWindowsMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (m_Poll != null)
                CheckForChanges();
        }

        private static void CheckForChanges()
        {
            List<string> attached, removed;
            lock (m_Lock)
            {
                HashSet<string> now = new HashSet<string>(ReadDevices().Select(d => d.DeviceInstancePath), StringComparer.OrdinalIgnoreCase);
                attached = now.Where(p => !m_Known.Contains(p)).ToList();
                removed = m_Known.Where(p => !now.Contains(p)).ToList();
                m_Known = now;
            }
            foreach (string path in removed)
                USBDeviceRemoved?.Invoke(null, new USBDeviceEventArgs { DeviceName = path });
            foreach (string path in attached)
                USBDeviceAttached?.Invoke(null, new USBDeviceEventArgs { DeviceName = path });
        }

        #endregion

        #region Enumeration

        public static List<DeviceProperties> GetUSBDevices(uint vid, uint pid, bool getCOMPort)
        {
            string ids = string.Format("VID_{0:X4}&PID_{1:X4}", vid, pid);
            return ReadDevices()
                .Where(d => d.DeviceInstancePath.IndexOf(ids, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(d => new DeviceProperties { DeviceInstancePath = d.DeviceInstancePath, COMPort = getCOMPort ? d.COMPort : null })
                .ToList();
        }

        /// <summary>
        /// The first device with these IDs.
        /// </summary>
        public static bool GetUSBDevice(uint vid, uint pid, ref DeviceProperties props, bool getCOMPort)
        {
            DeviceProperties found = GetUSBDevices(vid, pid, getCOMPort).FirstOrDefault();
            if (found == null)
                return false;
            props = found;
            return true;
        }

        /// <summary>
        /// The device with these IDs whose instance path is, or ends in, instancePath (a serial).
        /// </summary>
        public static bool GetUSBDeviceByInstancePath(uint vid, uint pid, string instancePath, ref DeviceProperties props, bool getCOMPort, bool presentOnly)
        {
            DeviceProperties found = GetUSBDevices(vid, pid, getCOMPort).FirstOrDefault(d =>
                string.Equals(d.DeviceInstancePath, instancePath, StringComparison.OrdinalIgnoreCase) ||
                d.DeviceInstancePath.EndsWith("\\" + instancePath, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                return false;
            props = found;
            return true;
        }

        private static IEnumerable<DeviceProperties> ReadDevices()
        {
            string dir = Environment.GetEnvironmentVariable(DeviceDirSetting);
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Path.GetTempPath(), "usbclass-devices");
            if (!Directory.Exists(dir))
                return new DeviceProperties[0];

            List<DeviceProperties> devices = new List<DeviceProperties>();
            foreach (string file in Directory.GetFiles(dir, "*.device").OrderBy(f => f, StringComparer.Ordinal))
            {
                try
                {
                    string[] lines = File.ReadAllLines(file);
                    if (lines.Length >= 2)
                        devices.Add(new DeviceProperties { DeviceInstancePath = lines[0].Trim(), COMPort = lines[1].Trim() });
                }
                catch (IOException)
                {
                    // The device went while its file was being read.
                }
            }
            return devices;
        }

        #endregion
    }
}
