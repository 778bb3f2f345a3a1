/*
 * Expander that takes its template from a default style keyed on Tray instead of Expander's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public class Tray : Expander
    {
        static Tray()
        {
            // Runs once per type, so every Tray looks up the style defined for Tray.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Tray), new FrameworkPropertyMetadata(typeof(Tray)));
        }

        public Tray()
        {
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(Tray_IsEnabledChanged);
        }

        void Tray_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
