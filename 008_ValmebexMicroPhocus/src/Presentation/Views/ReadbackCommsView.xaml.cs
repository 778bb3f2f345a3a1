using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// The readback page: reads the module's loggers, lists the failed ones and offers to clear the module.
    /// </summary>
    public partial class ReadbackCommsView : UserControl
    {
        public ReadbackCommsView()
        {
            InitializeComponent();
        }
    }
}
