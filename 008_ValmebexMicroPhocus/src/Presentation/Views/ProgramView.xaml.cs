using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// The programming page (through the comms device or the remote service): the configuration, its modes, drive-by and modem settings.
    /// </summary>
    public partial class ProgramView : UserControl
    {
        public ProgramView()
        {
            InitializeComponent();
        }
    }
}
