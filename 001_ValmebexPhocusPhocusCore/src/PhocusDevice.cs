using System.Threading;
using Valmebex.Phocus.PhocusComms;

namespace Valmebex.Phocus.PhocusCore
{
    /// <summary>
    /// A comms module that PhocusCommands are sent to. Routines hold DeviceLock for writing while
    /// they talk to the module.
    /// </summary>
    public class PhocusDevice
    {
        #region Members

        private readonly CommsModule m_Module;
        private readonly string m_DeviceSerial;
        private readonly ReaderWriterLockSlim m_DeviceLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        #endregion

        #region Constructors

        public PhocusDevice(CommsModule module)
        {
            m_Module = module;
            m_DeviceSerial = module.DeviceSerial;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The serial of the module, as USB reports it.
        /// </summary>
        public string DeviceSerial
        {
            get { return m_DeviceSerial; }
        }

        public ReaderWriterLockSlim DeviceLock
        {
            get { return m_DeviceLock; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the command's fields and parses the reply into the command.
        /// </summary>
        public CommsResult SendCommand(PhocusCommand command)
        {
            return SendCommand(command, PhocusCommand.CommandFormat.Normal);
        }

        public CommsResult SendCommand(PhocusCommand command, PhocusCommand.CommandFormat format)
        {
            return Execute(command, command.ToString(format));
        }

        /// <summary>
        /// Asks for the command's current values and parses the reply into the command.
        /// </summary>
        public CommsResult QueryCommand(PhocusCommand command)
        {
            return Execute(command, command.ToQueryString());
        }

        public void CloseConnection()
        {
            m_Module.CloseCOM();
        }

        /// <summary>
        /// One command and its reply at a time: callers that do not hold DeviceLock (the version
        /// checks) may send while a routine runs, and their exchanges must not interleave.
        /// </summary>
        private CommsResult Execute(PhocusCommand command, string text)
        {
            byte[] payload = command.Payload;
            CommsResult result;
            lock (m_Module)
            {
                result = payload == null
                    ? m_Module.ExecuteCommand(text)
                    : m_Module.ExecuteCommand(text, CommsModule.DEFAULT_TIMEOUT_MS, payload, 0, payload.Length);
            }
            if (result.Success)
            {
                command.Parse(result.line, result.ResultData);
            }
            return result;
        }

        #endregion
    }
}
