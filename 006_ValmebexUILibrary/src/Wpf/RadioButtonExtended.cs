/*
 * Mirrors RadioButton.IsChecked into a separate bool dependency property that binds two-way by
 * default and updates its source on every change. Setting IsCheckedFixed writes IsChecked through
 * the change callback. The Checked and Unchecked handlers wired in the constructor write
 * IsCheckedFixed back, so the two stay in step in both directions. The round trip stops because
 * WPF raises a change only when the value actually differs.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public class RadioButtonExtended : RadioButton
    {
        // extended checked property to fix issues such as
        // http://infragistics.com/forums/p/28308/111042.aspx#111042

        /// <summary>
        /// gets or sets whether this radio button associated with the given group name is checked.
        /// </summary>
        public bool IsCheckedFixed
        {
            get
            {
                // Stored as a dependency property, so bindings, styles and journaling apply to it;
                // the default is false.
                return (bool)this.GetValue(RadioButtonExtended.IsCheckedFixedProperty);
            }
            set
            {
                this.SetValue(RadioButtonExtended.IsCheckedFixedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsCheckedFixed dependency property
        /// </summary>
        public static readonly DependencyProperty IsCheckedFixedProperty =
            DependencyProperty.Register("IsCheckedFixed", typeof(bool), typeof(RadioButtonExtended),
            new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
            OnIsCheckedFixedChanged,
            null,
            true,
            System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        // Invoked when the ischecked property changes
        private static void OnIsCheckedFixedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((sender as RadioButtonExtended) as RadioButton).IsChecked = (bool)e.NewValue;
        }

        public RadioButtonExtended()
        {
            // Subscribing here means that when another button in the group is checked and this one
            // is unchecked, false also flows to the bound source.
            this.Checked += new RoutedEventHandler(RadioButtonExtended_Checked);
            this.Unchecked += new RoutedEventHandler(RadioButtonExtended_Unchecked);
        }

        void RadioButtonExtended_Unchecked(object sender, RoutedEventArgs e)
        {
            // With a two-way binding in place, SetValue keeps the binding and pushes false to its
            // source.
            this.SetValue(RadioButtonExtended.IsCheckedFixedProperty, false);
        }

        void RadioButtonExtended_Checked(object sender, RoutedEventArgs e)
        {
            // Same path for the checked state, pushing true.
            this.SetValue(RadioButtonExtended.IsCheckedFixedProperty, true);
        }
    }
}
