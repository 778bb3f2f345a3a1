using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The serial cell of the LCF report: a command opening the logger's chart, flagged when the
    /// logger's latest epoch reports a low battery.
    /// </summary>
    public class DataTableSerialCellModel : CommandViewModel
    {
        private bool m_LowBattery;

        public bool LowBattery
        {
            get { return m_LowBattery; }
            set { m_LowBattery = value; OnPropertyChanged(() => LowBattery); }
        }

        /// <summary>
        /// The logger's serial as hexadecimal text, which the report reads from the row's first cell.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
