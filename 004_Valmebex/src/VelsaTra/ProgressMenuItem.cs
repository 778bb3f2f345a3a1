using System.Windows.Forms;

namespace VelsaTra
{
    /// <summary>
    /// A progress bar to sit in a menu (see ProgressMenuItemContainer).
    /// </summary>
    public class ProgressMenuItem : UserControl
    {
        private ProgressBar m_ProgressBar = new ProgressBar();

        public ProgressMenuItem()
        {
            m_ProgressBar.Dock = DockStyle.Fill;
            m_ProgressBar.Style = ProgressBarStyle.Marquee;
            Controls.Add(m_ProgressBar);
            Size = new System.Drawing.Size(120, 16);
        }
    }
}
