using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// The about page: program and database versions and the links.
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
