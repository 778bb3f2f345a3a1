/*
 * Holds a serial number and its address as a bindable pair. Each setter stores the value, then
 * announces the change through the base class.
 */
namespace Valmebex.MicroPhocus.Application.ViewModels
{
    using MVVM;

    public class AddressDisplay : ViewModelBase
    {
        private long m_Serial;
        private string m_Address;

        public long Serial
        {
            get { return m_Serial; }
            set
            {
                m_Serial = value;
                OnPropertyChanged(() => Serial);
            }

        }
        public string Address
        {
            get { return m_Address; }
            set
            {
                m_Address = value;
                OnPropertyChanged(() => Address);
            }
        }
    }
}
