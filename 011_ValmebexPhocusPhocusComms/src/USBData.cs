/*
 * Carries a device's serial, COM port and USB IDs between the enumeration methods, the plug events
 * and CommsModule, plus a success flag with a message.
 */
using System;
using System.ComponentModel;

namespace Valmebex.Phocus.PhocusComms
{
    public class DeviceEventArgs : EventArgs
    {
        public String DeviceSerial { get; set; }
        public String DeviceCommsPort { get; set; }
        /// <summary>The name the program's Device layer reads; the same value as DeviceCommsPort.</summary>
        public String CommsPort { get { return DeviceCommsPort; } set { DeviceCommsPort = value; } }
        public String DeviceVID { get; set; }
        public String DevicePID { get; set; }
        public UInt32 DeviceVIDValue { get; set; }
        public UInt32 DevicePIDValue { get; set; }
    }

    public class ValidationResponse
    {
        /// <summary>
        /// DefaultValue sets no value; a new instance holds false and a null Message.
        /// </summary>
        [DefaultValue(false)]
        public bool Success { get; set; }

        [DefaultValue("")]
        public String Message { get; set; }
    }
}
