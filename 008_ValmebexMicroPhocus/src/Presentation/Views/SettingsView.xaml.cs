using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// The settings page: the data folder and the proxy.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
