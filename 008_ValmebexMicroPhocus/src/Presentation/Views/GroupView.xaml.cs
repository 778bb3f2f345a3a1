/*
 * Moves keyboard focus to the source list or the group logger list whenever the mouse handlers
 * wired to them in the markup fire.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    public partial class GroupView : UserControl
    {
        public GroupView()
        {
            InitializeComponent();
        }

        private void FocusSource(object sender, MouseEventArgs e)
        {
            sourceList.Focus();
        }
        private void FocusGroups(object sender, MouseEventArgs e)
        {
            groupLoggers.Focus();
        }
    }
}
