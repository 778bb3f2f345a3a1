/*
 * A content control that shows or hides its content by switching between the Revealed and Hidden
 * visual states of its template, driven by ContentShown. On load it jumps to the state for the
 * current value without transitions, which also applies any change made before loading. Later
 * changes animate through VisualStateManager transitions. Its default style is looked up by its
 * own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Controls
{
    [TemplateVisualState(Name = "Revealed", GroupName = "RevealStates")]
    [TemplateVisualState(Name = "Hidden", GroupName = "RevealStates")]
    public class Revealer : ContentControl
    {
        #region Constructor
        public Revealer()
        {
            Loaded += Revealer_Loaded;
        }
        #endregion

        #region event handlers
        private void Revealer_Loaded(object sender, RoutedEventArgs e)
        {
            if (ContentShown)
            {
                // Transitions are off at load so the initial state appears without animation.
                VisualStateManager.GoToState(this, "Revealed", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "Hidden", false);
            }
        }
        #endregion

        #region ContentShown Dependency Property
        public static readonly DependencyProperty ContentShownProperty =
            DependencyProperty.Register("ContentShown", typeof(bool), typeof(Revealer), new PropertyMetadata(true, OnContentShownChanged));
        public bool ContentShown
        {
            get { return (bool)GetValue(ContentShownProperty); }
            set { SetValue(ContentShownProperty, value); }
        }
        private static void OnContentShownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Revealer reveal = sender as Revealer;
            // Changes made before loading are not applied here; Revealer_Loaded sets the state
            // from the current value instead.
            if (reveal.IsLoaded)
            {
                // Comparing with true.Equals reads the boxed NewValue without an explicit cast.
                if (true.Equals(e.NewValue))
                {
                    VisualStateManager.GoToState(reveal, "Revealed", true);
                }
                else
                {
                    VisualStateManager.GoToState(reveal, "Hidden", true);
                }
            }
        }
        #endregion

        static Revealer()
        {
            // Makes the default template, which supplies the two RevealStates states, come from a
            // style keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Revealer), new FrameworkPropertyMetadata(typeof(Revealer)));
        }
    }
}
