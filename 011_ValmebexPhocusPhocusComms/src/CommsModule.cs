/*
 * Finds the comms hardware among attached USB serial devices, opens its COM port at 19200 baud and
 * runs a line-based command protocol over it. Static members ask USBClass for devices by VID and
 * PID, pull a serial out of each instance path, and pass USBClass plug and unplug events on as
 * DeviceEventArgs. An instance holds one device's identity and port. ExecuteCommand and its
 * wrappers open the port when needed, send a command ended by a carriage return and parse the
 * reply into a CommsResult. DownloadBulk asks for a range of pages, receives them in a framed
 * binary stream through BulkRX, unpacks 12-bit samples and then closes the port.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Interop;
using System.Linq;
using USBClassLibrary;
using System.Security.Cryptography;

namespace Valmebex.Phocus.PhocusComms
{
    public class CommsModule
    {
        /// <summary>
        /// Each OpenCOM call creates a new one, and it is null until the first call. Wakeup,
        /// WriteLine and ExecuteCommand call OpenCOM themselves; the reading helpers use comport as
        /// they find it.
        /// </summary>
        private SerialPort comport;
        /// <summary>
        /// Picks out the first run of three hex groups joined by hyphens, such as "1a2b-3c-4d5e",
        /// from a device name or instance path. The named group holds the whole run and becomes the
        /// device serial.
        /// </summary>
        private static Regex DeviceSerialRegex = new Regex(@"(?<deviceSerial>[0-9a-fA-F]+-[0-9a-fA-F]+-[0-9a-fA-F]+)");

        /// <summary>
        /// Bytes per page: DownloadDFPage decodes 264 bytes from 528 hex digits, and BulkRX reads a
        /// block of this size after each '=' marker.
        /// </summary>
        public const int DF_PAGE_SIZE = 264;
        /// <summary>
        /// Reply timeout used by the one-argument ExecuteCommand.
        /// </summary>
        public const int DEFAULT_TIMEOUT_MS = 2000;
        /// <summary>USB vendor and product IDs of the comms module.</summary>
        public const UInt32 COMMS_VID = 0x16C0;
        public const UInt32 COMMS_PID = 0x0433;

        /// <summary>
        /// Identity of the device this instance talks to. The IDs are kept as hex text, for
        /// matching against instance paths, and as numbers, for USBClass queries; CloseCOM clears
        /// all of them.
        /// </summary>
        private string com_port_name = string.Empty;
        private string com_port_serial = string.Empty;
        private string com_port_VID = string.Empty;
        private string com_port_PID = string.Empty;

        private UInt32 com_port_VID_value = 0;
        private UInt32 com_port_PID_value = 0;

        /// <summary>
        /// Display names for product codes; reading it with the indexer throws for any code not
        /// listed.
        /// </summary>
        public static readonly Dictionary<uint, String> ProductID_dict = new Dictionary<uint, String>()
        {
            {0, "Unconfigured"},
            {0x0101, "ISM Logger"},
            {0x0102, "IR Logger"},
            {0x0103, "HomeRider Logger"},
            {0x0201, "SMS Logger"},
            {0x0301, "ISM Comms Device"},
            {0x0501, "ISM Logger Testbox"},
            {0x0502, "IR Logger Testbox"},
            {0x0503, "HomeRider Logger Testbox"},
            {0x0504, "ISM Comms Device Testbox"},
            {0x0505, "SMS Logger Testbox"},
        };

        public USBClassLibrary.USBClass UsbComPort { get; set; }

        /// <summary>
        /// Raised with a null sender and only DeviceSerial set; the port and ID properties of the
        /// arguments stay null or zero.
        /// </summary>
        public static event EventHandler<DeviceEventArgs> USBDeviceAttached;
        public static event EventHandler<DeviceEventArgs> USBDeviceRemoved;

        public static Action<String> SetStatus;

        /// <summary>
        /// Takes the identity from an enumeration result. The string and numeric VID/PID must
        /// agree, since FindCommsModule queries by the numbers and then checks the path for the
        /// strings.
        /// </summary>
        public CommsModule(DeviceEventArgs theDevice)
        {
            com_port_name = theDevice.DeviceCommsPort;
            com_port_serial = theDevice.DeviceSerial;
            com_port_VID = theDevice.DeviceVID;
            com_port_PID = theDevice.DevicePID;
            com_port_VID_value = theDevice.DeviceVIDValue;
            com_port_PID_value = theDevice.DevicePIDValue;

            UsbComPort = new USBClassLibrary.USBClass();
        }

        /// <summary>
        /// For a comms module found by its port and serial; the IDs are the comms module's own.
        /// </summary>
        public CommsModule(String port, String serial)
            : this(new DeviceEventArgs { DeviceCommsPort = port, DeviceSerial = serial, DeviceVID = COMMS_VID.ToString("X4"), DevicePID = COMMS_PID.ToString("X4"), DeviceVIDValue = COMMS_VID, DevicePIDValue = COMMS_PID })
        {
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice raises every plug event twice.
        /// The window must forward its messages to RegisterWindowsMessagesHandler.
        /// </summary>
        public static bool RegisterForDeviceChange(IntPtr hRecipent)
        {
            USBClass.USBDeviceAttached += UsbComPort_USBDeviceAttached;
            USBClass.USBDeviceRemoved += UsbComPort_USBDeviceRemoved;

            return USBClass.RegisterForDeviceChange(true, hRecipent);
        }

        public static void RegisterWindowsMessagesHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            USBClass.ProcessWindowsMessage(hwnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Passes a USBClass attach event on only when the device name holds a serial the regex
        /// recognises. Other devices are dropped silently, and so are events with no subscriber.
        /// </summary>
        public static void UsbComPort_USBDeviceAttached(object sender, USBClass.USBDeviceEventArgs e)
        {
            Match match = DeviceSerialRegex.Match(e.DeviceName);
            if (match.Success)
            {
                string deviceSerial = match.Groups["deviceSerial"].Value;
                if (USBDeviceAttached != null)
                {
                    USBDeviceAttached(null, new DeviceEventArgs { DeviceSerial = deviceSerial });
                }
            }
        }

        /// <summary>
        /// Filters the same way as the attach handler, for removal.
        /// </summary>
        public static void UsbComPort_USBDeviceRemoved(object sender, USBClass.USBDeviceEventArgs e)
        {
            Match match = DeviceSerialRegex.Match(e.DeviceName);
            if (match.Success)
            {
                string deviceSerial = match.Groups["deviceSerial"].Value;
                if (USBDeviceRemoved != null)
                {
                    USBDeviceRemoved(null, new DeviceEventArgs { DeviceSerial = deviceSerial });
                }
            }
        }

        private bool m_StopScan;

        /// <summary>
        /// Blocks the calling thread, waking every 200 ms, until m_StopScan turns true. It clears
        /// the flag on entry, so a stop request only counts if another thread sets it after the
        /// loop has started.
        /// </summary>
        private void DeviceDetectionLoop()
        {
            m_StopScan = false;
            // Loop forever waiting for devices to go away or to be plugged in
            while (!m_StopScan)
            {
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Asks USBClass for one device with this instance's numeric VID and PID. The device's
        /// instance path must then contain the hex VID and PID strings and a regex-matched serial.
        /// Returns null when any step fails; otherwise the port and serial come from the device
        /// found, not from the fields.
        /// </summary>
        public DeviceEventArgs FindCommsModule()
        {
            USBClassLibrary.USBClass.DeviceProperties props = new USBClass.DeviceProperties();

            if (USBClass.GetUSBDevice(com_port_VID_value, com_port_PID_value, ref props, true))
            {
                // Contains is case-sensitive, so the stored hex strings must match the letter case
                // of the path, as "16C0" from ToString("X4") does.
                if (props.DeviceInstancePath.Contains(com_port_VID) && props.DeviceInstancePath.Contains(com_port_PID))
                {
                    Match match = DeviceSerialRegex.Match(props.DeviceInstancePath);
                    if (match.Success)
                    {
                        string deviceSerial = match.Groups["deviceSerial"].Value;
                        return new DeviceEventArgs 
                        { 
                            DeviceSerial = deviceSerial, 
                            DeviceCommsPort = props.COMPort,
                            DeviceVID = com_port_VID,
                            DevicePID = com_port_PID,
                            DeviceVIDValue = com_port_VID_value,
                            DevicePIDValue = com_port_PID_value
                        };
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Does the same lookup as FindCommsModule, but without the regex: the serial is everything
        /// after the second backslash of the instance path, so any path with the right IDs yields a
        /// result.
        /// </summary>
        public DeviceEventArgs FindFTDIModule()
        {
            USBClassLibrary.USBClass.DeviceProperties props = new USBClass.DeviceProperties();

            if (USBClass.GetUSBDevice(com_port_VID_value, com_port_PID_value, ref props, true))
            {
                if (props.DeviceInstancePath.Contains(com_port_VID) && props.DeviceInstancePath.Contains(com_port_PID))
                {
                    string comsPortName = props.COMPort;
                    string deviceInstancePath = props.DeviceInstancePath;
                    // Skips two path segments: "USB\VID_16C0&PID_0433\XYZ" becomes "XYZ". Where a
                    // backslash is missing, IndexOf gives -1 and Substring(0) leaves the string as
                    // it was.
                    int serialOffset = deviceInstancePath.IndexOf('\\');
                    deviceInstancePath = deviceInstancePath.Substring(serialOffset + 1);
                    serialOffset = deviceInstancePath.IndexOf('\\');
                    deviceInstancePath = deviceInstancePath.Substring(serialOffset + 1);
                    return new DeviceEventArgs 
                    {
                        DeviceSerial = deviceInstancePath, 
                        DeviceCommsPort = comsPortName, 
                        DeviceVID = com_port_VID, 
                        DevicePID = com_port_PID, 
                        DeviceVIDValue = com_port_VID_value, 
                        DevicePIDValue = com_port_PID_value 
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the COM port of the device whose instance path matches VID, PID and serial, or
        /// an empty string when USBClass reports no such device. IsDeviceConnected relies on that
        /// empty result.
        /// </summary>
        public static string FindComPortBySerial(UInt32 VID, UInt32 PID, String deviceSerial)
        {
            USBClassLibrary.USBClass.DeviceProperties props = new USBClass.DeviceProperties();

            if (USBClass.GetUSBDeviceByInstancePath(VID, PID, deviceSerial, ref props, true, false))
            {
                return props.COMPort;
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists every attached device with the given IDs whose instance path holds the hex VID,
        /// the hex PID and a regex serial; other devices are skipped. Always returns a list, which
        /// is empty when nothing matches.
        /// </summary>
        public static IEnumerable<DeviceEventArgs> FindCommsModules(UInt32 vid, UInt32 pid)
        {
            List<DeviceEventArgs> args = new List<DeviceEventArgs>();

            var devices = USBClass.GetUSBDevices(vid, pid, true);

            // X4 gives upper-case, zero-padded text, so 0x433 becomes "0433"; the Contains checks
            // below compare case-sensitively.
            string vidString = vid.ToString("X4");
            string pidString = pid.ToString("X4");

            if (devices.Count() > 0)
            {
                foreach (var props in devices)
                {
                    if (
                        props.DeviceInstancePath.Contains(vidString) &&
                        props.DeviceInstancePath.Contains(pidString))
                    {
                        Match match = DeviceSerialRegex.Match(props.DeviceInstancePath);
                        if (match.Success)
                        {
                            string deviceSerial = match.Groups["deviceSerial"].Value;
                            args.Add(new DeviceEventArgs 
                                { 
                                    DeviceCommsPort = props.COMPort, 
                                    DeviceSerial = deviceSerial, 
                                    DeviceVID = vidString, 
                                    DevicePID = pidString, 
                                    DeviceVIDValue = vid, 
                                    DevicePIDValue = pid 
                                }
                            );
                        }
                    }
                }
            }
            return args;
        }

        /// <summary>
        /// Works like FindCommsModules, but lists every device that passes the ID check, with its
        /// serial cut from the path after the second backslash.
        /// </summary>
        public static IEnumerable<DeviceEventArgs> FindFTDIModules(UInt32 vid, UInt32 pid)
        {
            List<DeviceEventArgs> args = new List<DeviceEventArgs>();

            var devices = USBClass.GetUSBDevices(vid, pid, true);

            string vidString = vid.ToString("X4");
            string pidString = pid.ToString("X4");

            if (devices.Count() > 0)
            {
                foreach (var props in devices)
                {
                    if (
                        props.DeviceInstancePath.Contains(vidString) &&
                        props.DeviceInstancePath.Contains(pidString))
                    {
                        string deviceInstancePath = props.DeviceInstancePath;
                        int serialOffset = deviceInstancePath.IndexOf('\\');
                        deviceInstancePath = deviceInstancePath.Substring(serialOffset + 1);
                        serialOffset = deviceInstancePath.IndexOf('\\');
                        deviceInstancePath = deviceInstancePath.Substring(serialOffset + 1);
                        args.Add(new DeviceEventArgs
                            {
                                DeviceCommsPort = props.COMPort,
                                DeviceSerial = deviceInstancePath,
                                DeviceVID = vidString,
                                DevicePID = pidString,
                                DeviceVIDValue = vid,
                                DevicePIDValue = pid
                            }
                        );
                    }
                }
            }
            return args;
        }


        /// <summary>
        /// True while USBClass still finds a device with the stored IDs and serial.
        /// </summary>
        public bool IsDeviceConnected()
        {
            return !(String.Empty.Equals(FindComPortBySerial(com_port_VID_value,com_port_PID_value,com_port_serial)));
        }

        /// <summary>
        /// Only changes the name, and an already open port keeps running. The new name is used at
        /// the next OpenCOM, which the command methods call only when the port is null or closed.
        /// </summary>
        public void SetComport(String name)
        {
            com_port_name = name;
        }

        /// <summary>
        /// Returns false for an empty or null name, or if Open throws for any reason; comport then
        /// holds an unopened port. On success the port runs at 19200 baud, 8 data bits, no parity
        /// and one stop bit, with a 500 ms read timeout that ExecuteCommand later replaces.
        /// </summary>
        public bool OpenCOM()
        {
            if (com_port_name == string.Empty || com_port_name == null)
                return false;

            comport = new SerialPort(com_port_name, 19200, Parity.None, 8, StopBits.One);
            comport.ReadTimeout = 500;

            try
            {
                comport.Open();
            }
            catch (Exception)
            {
                return false;
            }

            // DTR change wakes the peripheral
            comport.DtrEnable = true;
            Thread.Sleep(10);
            comport.DtrEnable = false;

            // Drops whatever the DTR pulse made the device send, so the first reply starts clean.
            comport.DiscardInBuffer();

            return true;
        }

        /// <summary>
        /// Closes the port only when the device is still enumerated and the port is open. It then
        /// also clears the identity, after which OpenCOM fails for want of a name and every command
        /// returns PC_COMMS_NOT_FOUND until SetComport is called. If the device is gone, the port
        /// is left as it was.
        /// </summary>
        public void CloseCOM()
        {
            if (IsDeviceConnected())
            {
                if (comport != null && comport.IsOpen)
                {
                    comport.Close();
                    com_port_name = string.Empty;
                    com_port_serial = string.Empty;
                    com_port_VID = string.Empty;
                    com_port_PID = string.Empty;
                    com_port_VID_value = 0;
                    com_port_PID_value = 0;
                }
            }
        }

        /// <summary>
        /// The module's serial as USB reports it; empty after CloseCOM.
        /// </summary>
        public String DeviceSerial
        {
            get { return com_port_serial; }
        }

        public bool IsOpen()
        {
            if (comport != null)
            {
                return comport.IsOpen;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each byte to line as one char by its value and returns OK as soon as a '\n'
        /// arrives, with the '\n' kept in line. The timer restarts after every byte, so timeout_ms
        /// counts from the last byte. When carrier detect is low, nothing is waiting and more than
        /// 12 ms have passed, it returns OK with what it has, which may be empty. TIMEOUT comes
        /// only while carrier detect stays high without a line end.
        /// </summary>
        public ResultCodes ReadLine(ref string line, int timeout_ms)
        {
            char ch;
            Stopwatch timer = new Stopwatch();

            line = string.Empty;
            timer.Restart();
            while (timer.ElapsedMilliseconds < timeout_ms)
            {
                if (comport.CDHolding || comport.BytesToRead > 0 || timer.ElapsedMilliseconds <= 12)
                {
                    // Read available characters ASAP.
                    while (comport.BytesToRead > 0)
                    {
                        ch = (char)comport.ReadByte();
                        line += ch;
                        if (ch == '\n')
                        {
                            // Found a line ending.
                            return ResultCodes.OK;
                        }
                        else
                        {
                            // Continue on.
                            timer.Restart();
                        }
                    }
                }
                else
                {
                    return ResultCodes.OK;
                }
            }
            return ResultCodes.TIMEOUT;
        }

        /// <summary>
        /// Returns a byte from 0 to 255, or -1 if nothing arrived within timeout_ms. It polls without
        /// sleeping.
        /// </summary>
        private int GetByteWithTimeout(int timeout_ms)
        {
            Stopwatch timer = new Stopwatch();

            timer.Start();
            while (timer.ElapsedMilliseconds < timeout_ms)
            {
                if (comport.BytesToRead > 0)
                {
                    return comport.ReadByte();
                }
            }
            return -1;
        }

        /// <summary>
        /// Makes up to 20 Sleep(1) calls waiting for DSR, then up to five attempts. With DSR high,
        /// an attempt drains the input, keeping the last char, and returns if that char is '&gt;'.
        /// Otherwise it clears both buffers, raises DTR for 15 ms and waits 15 ms more. After the
        /// fifth failed attempt it returns without any signal.
        /// </summary>
        private void GetPrompt()
        {
            int OneChar = 0;
            int KeepReading = 0;

            // Wake the card up.
            while (!comport.DsrHolding && KeepReading < 20)
            {
                KeepReading++;
                Thread.Sleep(1);
            }
            for (int retry = 0; retry < 5; retry++)
            {
                if (comport.DsrHolding)
                {
                    // Get character from the buffer
                    while (comport.BytesToRead > 0)
                    {
                        OneChar = comport.ReadChar();
                    }

                    if (OneChar == '>')
                    {
                        // Already awoken
                        return;
                    }
                }

                comport.DiscardOutBuffer();
                comport.DiscardInBuffer();
                comport.ReadExisting();
                comport.DtrEnable = true;
                Thread.Sleep(15);
                comport.DtrEnable = false;

                Thread.Sleep(15);
            }
        }

        /// <summary>
        /// Reads the waiting text in chunks and succeeds only when a chunk ends with search, so
        /// search works as one character: the chunk "ab~" matches "~" but "~ab" does not. Returns
        /// false once timeout_ms has passed since the call.
        /// </summary>
        private bool WaitForCharacter(String search, int timeout_ms)
        {
            String buffer;
            Stopwatch timer = new Stopwatch();

            timer.Start();
            while (timer.ElapsedMilliseconds < timeout_ms)
            {
                while (comport.BytesToRead > 0)
                {
                    buffer = comport.ReadExisting();
                    if (buffer.Substring(buffer.Length - 1) == search)
                        return true;

                    if (timer.ElapsedMilliseconds > timeout_ms)
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the port if needed, clears the input and sends a bare CR LF. It reads no reply, so
        /// OK only means the bytes were written.
        /// </summary>
        public CommsResult Wakeup()
        {
            CommsResult result = new CommsResult();

            if (comport == null || !comport.IsOpen)
            {
                bool b = OpenCOM();
                if (!b)
                {
                    result.result_code = ResultCodes.PC_COMMS_NOT_FOUND;
                    return result;
                }
            }

            comport.DiscardInBuffer();

            comport.Write("\r\n");

            result.result_code = ResultCodes.OK;
            return result;
        }


        /// <summary>
        /// Works like Wakeup but sends the_line first. Lines here end in CR LF, while
        /// ExecuteCommand ends a command with CR alone.
        /// </summary>
        public CommsResult WriteLine(String the_line)
        {
            CommsResult result = new CommsResult();

            if (comport == null || !comport.IsOpen)
            {
                bool b = OpenCOM();
                if (!b)
                {
                    result.result_code = ResultCodes.PC_COMMS_NOT_FOUND;
                    return result;
                }
            }

            comport.DiscardInBuffer();

            comport.Write(the_line + "\r\n");

            result.result_code = ResultCodes.OK;

            return result;
        }

        public CommsResult ExecuteCommandWithRetries(string command, int timeout_ms)
        {
            return ExecuteCommandWithRetries(command, timeout_ms, null, 0, 0);
        }

        /// <summary>
        /// Runs ExecuteCommand up to three times, stops at the first OK and returns the last
        /// attempt's result. The buffer offset and count are passed by value, so each retry sends
        /// the data from the same start.
        /// </summary>
        public CommsResult ExecuteCommandWithRetries(string command, int timeout_ms, byte[] buffer, int buffer_offset, int buffer_count)
        {
            int retries;
            CommsResult result = new CommsResult();

            for (retries = 0; retries < 3; retries++)
            {
                result = ExecuteCommand(command, timeout_ms, buffer, buffer_offset, buffer_count);
                if (result.result_code == ResultCodes.OK)
                    break;
            }

            return result;
        }

        public CommsResult ExecuteCommand(string command)
        {
            return ExecuteCommand(command, DEFAULT_TIMEOUT_MS, null, 0, 0);
        }

        public CommsResult ExecuteCommand(string command, int timeout_ms)
        {
            return ExecuteCommand(command, timeout_ms, null, 0, 0);
        }

        /// <summary>
        /// Opens the port if needed, sets timeout_ms as the read timeout, discards stale input and
        /// sends command with a CR. Reply lines are read one at a time and trimmed; blank ones are
        /// skipped and every other line goes into result.line. The timeout applies to each line
        /// separately, so a slow but steady reply can take longer than timeout_ms in total. A line
        /// starting with '*' ends the exchange. If the reader throws, COM_TIMEOUT comes back in a
        /// fresh result without the lines already gathered.
        /// </summary>
        public CommsResult ExecuteCommand(string command, int timeout_ms, byte[] buffer, int buffer_offset, int buffer_count)
        {
            String line = "";
            int temp;
            int num_lines = 0;
            Stopwatch timer = new Stopwatch();
            CommsResult result = new CommsResult();

            if (comport == null || !comport.IsOpen)
            {
                bool b = OpenCOM();
                if (!b)
                {
                    result.result_code = ResultCodes.PC_COMMS_NOT_FOUND;
                    return result;
                }
            }

            comport.ReadTimeout = timeout_ms;

            if (comport.BytesToRead > 0)
            {
                comport.DiscardInBuffer();
            }

            // Send the command
            comport.Write(command + '\r');

            timer.Restart();

            do
            {
                try
                {
                    line = comport.ReadLine();
                }
                catch (Exception)
                {
                    return new CommsResult { result_code = ResultCodes.COM_TIMEOUT };
                }

                line = line.Trim();

                if (line.Length > 0)
                {
                    result.line.Add(line);

                    // A '~' line means the device is ready for data. Without a buffer the call
                    // stops here, returning WAITING_FOR_DATA and the lines so far.
                    if (line.StartsWith("~"))
                    {
                        // Code wants to send data
                        if (buffer != null)
                        {
                            // Data goes out in 32-byte writes while more than 32 bytes remain,
                            // then at most one 16-byte write, then single bytes: 50 bytes go as
                            // 32, 16, 1, 1.
                            while (buffer_count > 32)
                            {
                                comport.Write(buffer, buffer_offset, 32);
                                buffer_offset += 32;
                                buffer_count -= 32;
                            }
                            if (buffer_count > 16)
                            {
                                comport.Write(buffer, buffer_offset, 16);
                                buffer_offset += 16;
                                buffer_count -= 16;
                            }
                            while (buffer_count > 0)
                            {
                                comport.Write(buffer, buffer_offset, 1);
                                buffer_offset += 1;
                                buffer_count -= 1;
                            }
                        }
                        else
                        {
                            result.result_code = ResultCodes.WAITING_FOR_DATA;
                            return result;
                        }
                    }

                    // A '*' line carries the status as three digits after the star: "*012" sets
                    // result_code to (ResultCodes)12 and keeps the whole line in result_line. A
                    // shorter line, or digits that don't parse, gives PC_UNKNOWN_RESULT_CODE.
                    if (line.StartsWith("*"))
                    {
                        // This is a result line
                        if (line.Length < 4 || !Int32.TryParse(line.Substring(1, 3), out temp))
                        {
                            result.result_code = ResultCodes.PC_UNKNOWN_RESULT_CODE;
                        }
                        else
                        {
                            result.result_line = line;
                            result.result_code = (ResultCodes)temp;
                        }
                        return result;
                    }

                    // This is a parameter line
                    if (!line.StartsWith("%") && !line.StartsWith("*"))
                    {
                        // Splits at the first colon. "Volt : 3.3" adds "Volt " to parameter and
                        // "3.3" to data, and maps VOLT to 3.3 in ResultData. A repeated key makes
                        // Dictionary.Add throw ArgumentException out of this method. Lines
                        // starting with '%' and lines without a colon are kept only in line.
                        if (line.Contains(":"))
                        {
                            string key = line.Substring(0, line.IndexOf(':')).Trim().ToUpper();
                            result.parameter.Add(line.Substring(0, line.IndexOf(':')));
                            string data = line.Substring(line.IndexOf(':') + 1).Trim();
                            result.data.Add(line.Substring(line.IndexOf(':') + 1).Trim());
                            result.ResultData.Add(key, data);
                        }
                    }

                    num_lines++;

                    // After 121 non-blank lines with no '*' line, the reply counts as malformed.
                    if (num_lines > 120)
                    {
                        break;
                    }
                }
            } while (!line.StartsWith("*"));

            // Reached only through the line limit, since every '*' line returns above.
            result.result_code = ResultCodes.PC_MALFORMED_RESPONSE;
            return result;
        }

        /// <summary>
        /// Invoke blocks until the dispatcher runs the empty Dummy at Background priority, which
        /// comes after queued work of higher priority such as rendering. Application.Current must
        /// be set.
        /// </summary>
        private void FlushWindowsMessageQueue()
        {
            Application.Current.Dispatcher.Invoke(new Action(Dummy), DispatcherPriority.Background);
        }

        private void Dummy()
        {
        }

        /// <summary>
        /// Turns two hex digits of either case into 0–255, high digit first: '3','F' gives 3
        /// &lt;&lt; 4 | 15 = 63. Returns -1 if either character is not a hex digit.
        /// </summary>
        public int DecodeHexPair(char left, char right)
        {
            int total = 0;

            if ((left >= '0') && (left <= '9'))
            {
                total = (int)(left - '0') << 4;
            }
            else if ((left >= 'A') && (left <= 'F'))
            {
                total = (((int)(left - 'A')) + 10) << 4;
            }
            else if ((left >= 'a') && (left <= 'f'))
            {
                total = (((int)(left - 'a')) + 10) << 4;
            }
            else
            {
                return -1;
            }

            if ((right >= '0') && (right <= '9'))
            {
                total |= (int)(right - '0');
            }
            else if ((right >= 'A') && (right <= 'F'))
            {
                total |= (((int)(right - 'A')) + 10);
            }
            else if ((right >= 'a') && (right <= 'f'))
            {
                total |= (((int)(right - 'a')) + 10);
            }
            else
            {
                return -1;
            }
            return total;
        }

        /// <summary>
        /// Sends "dfread=&lt;page&gt;" with a 5 s timeout and expects exactly one parameter line
        /// whose value is the page as hex. That value must hold at least 528 characters, or the
        /// indexing throws, and data must have room for 264 bytes. On an invalid pair the code
        /// becomes COM_BAD_DATA, and the bytes already decoded stay in data. An OK reply with other
        /// than one value comes back unchanged and leaves data untouched.
        /// </summary>
        public CommsResult DownloadDFPage(int page, ref byte[] data)
        {
            CommsResult commandResult;
            int idx = 0;

            commandResult = ExecuteCommand("dfread=" + page.ToString(), 5000);
            if (commandResult.result_code == ResultCodes.OK && commandResult.data.Count() == 1)
            {
                int value;
                char[] chars = commandResult.data[0].ToCharArray();
                for (int i = 0; i < DF_PAGE_SIZE; i++)
                {
                    value = DecodeHexPair(chars[idx], chars[idx + 1]);
                    idx += 2;
                    if (value != -1)
                    {
                        data[i] = (byte)value;
                    }
                    else
                    {
                        commandResult.result_code = ResultCodes.COM_BAD_DATA;
                        break;
                    }
                }
            }
            return commandResult;
        }

        /// <summary>
        /// Waits for a chunk ending in '~', then reads frames of the form '#', page number high
        /// byte, low byte, '=', page_size bytes, '~', checksum byte. Each page lands at page number
        /// × page_size in page_data, and its flag shows whether the checksum matched. Reception
        /// ends at a one-second gap, or at a 0xA3 byte where a '#' is expected. The result is then
        /// OK however many pages arrived, so callers learn of gaps only from the flags. TIMEOUT
        /// comes back only if the opening '~' does not arrive within a second.
        /// </summary>
        private ResultCodes BulkRX(ref byte[] page_data, ref bool[] page_ok_flags, int total_pages, int page_size, Action<double> UpdateProgress)
        {
            bool NoMoreData = false;
            int local_page_num;
            int octet;
            Byte our_crc = 0;

            if (!WaitForCharacter("~", 1000))
            {
                return ResultCodes.TIMEOUT;
            }

            while (true)
            {
                //# Find data block start delimiter: '#'
                while ((octet = GetByteWithTimeout(1000)) != '#' && octet != -1 && octet != 0xa3)
                {
                }

                //  If timed out OR configuration ended (with no
                //  correlation data) then shut down.
                if (octet == -1 || octet == 0xa3)
                {
                    // The scan above skipped every byte other than '#', and it stops reception on
                    // a timeout or on 0xA3.
                    NoMoreData = true;
                }
                else
                {
                    //# Page number
                    octet = GetByteWithTimeout(1000);
                    if (octet == -1)
                    {
                        NoMoreData = true;
                        break;
                    }
                    // The page number is big-endian: bytes 0x01, 0x05 give 261.
                    local_page_num = octet << 8;

                    octet = GetByteWithTimeout(1000);
                    if (octet == -1)
                    {
                        NoMoreData = true;
                        break;
                    }
                    local_page_num |= octet;

                    // A page number at or beyond total_pages is not read, and neither is a block
                    // not opened by '='. The next scan for '#' then skips its body byte by byte.
                    if (local_page_num < total_pages)
                    {
                        //# CE Data start character
                        octet = GetByteWithTimeout(1000);
                        if (octet == -1)
                        {
                            NoMoreData = true;
                            break;
                        }
                        if (octet == '=')
                        {
                            our_crc = 0;
                            int page_offset = local_page_num * page_size;
                            //# Slurp the page
                            Stopwatch page_timer = new Stopwatch();
                            int bytes_seen = 0;
                            page_timer.Start();
                            // Waits until a whole page is buffered. The one-second limit restarts
                            // whenever more bytes show up, so a slow but steady sender is not cut
                            // off.
                            while (comport.BytesToRead < page_size)
                            {
                                // wait for bytes to continue reading
                                if (comport.BytesToRead > bytes_seen)
                                {
                                    bytes_seen = comport.BytesToRead;
                                    page_timer.Restart();
                                }
                                else if (page_timer.ElapsedMilliseconds > 1000)
                                {
                                    NoMoreData = true;
                                    break;
                                }
                                Thread.Sleep(1);
                            }
                            if (NoMoreData)
                            {
                                break;
                            }

                            comport.Read(page_data, page_offset, page_size);

                            // The checksum is the byte sum modulo 256, since Byte addition wraps:
                            // 200 + 100 gives 44.
                            for (int j = 0; j < page_size; j++)
                            {
                                our_crc += page_data[page_offset + j];
                            }

                            if (!NoMoreData)
                            {
                                //# End of packet character: '~'
                                octet = GetByteWithTimeout(1000);
                                if (octet == -1)
                                {
                                    NoMoreData = true;
                                    break;
                                }
                                // If the trailer is not '~', the flag of this page stays as it
                                // was, which is false from DownloadBulk's setup.
                                if (octet == '~')
                                {
                                    //# End of page CRC
                                    octet = GetByteWithTimeout(1000);
                                    if (octet == -1)
                                    {
                                        NoMoreData = true;
                                        break;
                                    }
                                    if (our_crc == octet)
                                    {
                                        page_ok_flags[local_page_num] = true;
                                    }
                                    else
                                    {
                                        page_ok_flags[local_page_num] = false;
                                    }
                                }

                                if (UpdateProgress != null)
                                {
                                    // Progress is the percentage by page number: page 140 of 280
                                    // reports 50.
                                    UpdateProgress((((double)local_page_num) / (double)total_pages) * 100);
                                }
                            }
                        }
                    }
                }

                if (NoMoreData)
                {
                    break;
                }
            }

            // Ends with the same 10 ms DTR pulse OpenCOM gives.
            comport.DtrEnable = true;
            System.Threading.Thread.Sleep(10);
            comport.DtrEnable = false;

            return ResultCodes.OK;
        }

        public CommsCorrelationData DownloadBulk(int start_page, int end_page)
        {
            return DownloadBulk(start_page, end_page, null);
        }

        /// <summary>
        /// Uses fixed sizes: 280 pages of 264 bytes, 73,920 bytes in all, requested with
        /// "cordatarange=0,280". After BulkRX returns OK, every three bytes unpack into two radio
        /// samples; 24,640 triples give 49,280 values, which uses page_data exactly. Bytes of pages
        /// that did not arrive keep their zero start value. The port is closed after BulkRX
        /// whatever its result.
        /// </summary>
        public CommsCorrelationData DownloadBulk(int start_page, int end_page, Action<double> UpdateProgress)
        {
            Int32 total_df_pages;
            CommsResult commandResult;
            int i;
            int samples_per_df_page_base;
            int samples_per_df_page_rover;
            int total_base_df_pages;
            int total_rover_df_pages;
            int total_radio_bytes;
            int total_noise_bytes;

            CommsCorrelationData data = new CommsCorrelationData();

            samples_per_df_page_base = 10;
            samples_per_df_page_rover = 50;

            // 28 × 10 = 280 and 28 × 50 = 1400 pages; only the first count sets the download size.
            total_base_df_pages = 28 * samples_per_df_page_base;
            total_rover_df_pages = 28 * samples_per_df_page_rover;

            // Each 264-byte page holds 176 values of 12 bits (264 × 8 / 12), so 280 pages give
            // 49,280 radio samples.
            total_radio_bytes = (total_base_df_pages * 176);
            total_noise_bytes = (total_rover_df_pages * 176);

            data.radio_samples = new Int16[total_radio_bytes];
            data.noise_samples = new Int16[total_noise_bytes];

            total_df_pages = total_base_df_pages;

            bool[] page_ok_flags = new bool[total_df_pages];
            byte[] page_data = new byte[total_df_pages * DF_PAGE_SIZE];
            for (i = 0; i < total_df_pages; i++)
            {
                page_ok_flags[i] = false;
            }

            // A non-OK reply to the range command ends the download with that code, and the port
            // stays open.
            commandResult = ExecuteCommand("cordatarange=0" + "," + total_df_pages.ToString(), 1000);
            if (commandResult.result_code != ResultCodes.OK)
            {
                data.result_code = commandResult.result_code;
                return data;
            }

            data.result_code = BulkRX(ref page_data, ref page_ok_flags, total_df_pages, DF_PAGE_SIZE, UpdateProgress);

            if (data.result_code == ResultCodes.OK)
            {
                if (UpdateProgress != null)
                {
                    UpdateProgress(100);
                }
                // Lets the dispatcher process queued higher-priority work, such as the progress
                // update, before decoding.
                FlushWindowsMessageQueue();

                int j = 0;
                Int16 value;
                byte part1, part2, part3;

                for (i = 0; i < total_radio_bytes; i += 2)
                {
                    part1 = page_data[j++];
                    part2 = page_data[j++];
                    part3 = page_data[j++];

                    // Bytes 0xAB, 0xCD, 0xEF unpack to 0xABD (the first byte, then the low nibble
                    // of the second) and 0xCEF (the high nibble of the second, then the third).
                    // Both values fall in 0–4095.
                    value = (Int16)(part1 << 4 | (part2 & 0xF));
                    data.radio_samples[i] = value;

                    value = (Int16)((part2 & 0xF0) << 4 | part3);
                    data.radio_samples[i + 1] = value;
                }
            }

            // Runs after BulkRX on success and timeout alike.
            CloseCOM();

            return data;
        }

        /// <summary>
        /// Removes one subscription of each handler. If RegisterForDeviceChange was called n times,
        /// it takes n calls to stop all events.
        /// </summary>
        public static void ClearUSBHandlers()
        {
            USBClass.USBDeviceAttached -= UsbComPort_USBDeviceAttached;
            USBClass.USBDeviceRemoved -= UsbComPort_USBDeviceRemoved;
        }
    }
}
