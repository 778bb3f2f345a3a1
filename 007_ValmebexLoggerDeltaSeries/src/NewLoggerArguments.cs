/*
 * Bindable holder for the details of a new logger: site name, serial number, phone number and
 * logger type. Every setter stores the value and then raises PropertyChanged with that property's
 * name. It does not compare against the old value, so assigning the same value still sends a
 * notification. The strings start empty.
 */
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries
{
    public class NewLoggerArguments : INotifyPropertyChanged
    {
        string m_SiteName = string.Empty;
        public string SiteName
        {
            get { return m_SiteName; }
            set
            {
                // A null value is accepted and replaces the empty default.
                m_SiteName = value; 
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SiteName)));
            }
        }

        string m_SerialNumber = string.Empty;
        public string SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
            set
            {
                m_SerialNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SerialNumber)));
            }
        }

        string m_PhoneNumber = string.Empty;
        public string PhoneNumber
        {
            get
            {
                return m_PhoneNumber;
            }
            set
            {
                m_PhoneNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PhoneNumber)));
            }
        }

        /// <summary>
        /// Starts as the first entry of LoggerType.AllTypes, read when the instance is created.
        /// </summary>
        LoggerType m_LoggerType = LoggerType.AllTypes[0];
        public LoggerType LoggerType
        {
            get
            {
                return m_LoggerType;
            }
            set
            {
                m_LoggerType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoggerType)));
            }
        }

        public NewLoggerArguments()
        {
        }
        /// <summary>
        /// Assigns through the properties, so each one raises PropertyChanged. Inside the
        /// constructor no handler can be attached yet, so these events reach no one.
        /// </summary>
        public NewLoggerArguments(string sitename, string serialNumber, string phoneNumber, LoggerType loggerType)
        {
            SiteName = sitename;
            SerialNumber = serialNumber;
            PhoneNumber = phoneNumber;
            LoggerType = loggerType;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
