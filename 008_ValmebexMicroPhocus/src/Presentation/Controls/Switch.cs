/*
 * A toggle button whose template is looked up by its own type and driven through On and Off visual
 * states. Checked and Unchecked each move it to the matching state with transitions. Content and
 * OffContent default to resource strings for the two labels, and OffBackground defaults to red.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    public class Switch : ToggleButton
    {

        /// <summary>
        /// Brushes.Red is a frozen shared brush, so it can serve as the default for every instance.
        /// </summary>
        public static readonly DependencyProperty OffBackgroundProperty = DependencyProperty.Register("OffBackground", typeof(Brush), typeof(Switch), new PropertyMetadata(Brushes.Red));
        public static readonly DependencyProperty OffContentProperty = DependencyProperty.Register("OffContent", typeof(object), typeof(Switch), new PropertyMetadata(Valmebex.MicroPhocus.Properties.Resources.sOff));
        
        public Brush OffBackground
        {
            get { return (Brush)GetValue(OffBackgroundProperty); }
            set { SetValue(OffBackgroundProperty, value); }
        }
        public object OffContent
        {
            get { return GetValue(OffContentProperty); }
            set { SetValue(OffContentProperty, value); }
        }

        static Switch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Switch), new FrameworkPropertyMetadata(typeof(Switch)));
            // Content gets a default resource value for this type as a whole; the constructor also
            // assigns it to each instance.
            ContentProperty.OverrideMetadata(typeof(Switch), new FrameworkPropertyMetadata(Valmebex.MicroPhocus.Properties.Resources.sOn));
        }

        public Switch()
        {
            Checked += Switch_Checked;
            Unchecked += Switch_Unchecked;
            // A local value set here takes precedence over the default metadata and any style
            // setter for Content, though markup can still replace it.
            Content = Valmebex.MicroPhocus.Properties.Resources.sOn;
        }

        private void Switch_Unchecked(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Off", true);
        }

        private void Switch_Checked(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "On", true);
        }
    }
}
