/*
 * Pairs a serial string with a phone string in plain get/set properties over private fields;
 * unlike LoggerViewModel in this namespace, setting them raises no property-change notification,
 * and nothing checks or formats the values.
 */
namespace Valmebex.MicroPhocus.Application.ViewModels
{
    internal class LoggerInfoView
    {
        private string m_serialNumber;

        private string m_phone;

        public string Serial
        {
            get
            {
                return m_serialNumber;
            }
            set
            {
                m_serialNumber = value;
            }
        }

        public string Phone
        {
            get
            {
                return m_phone;
            }
            set
            {
                m_phone = value;
            }
        }
    }
}
