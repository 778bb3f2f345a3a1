/*
 * Recolors a progress bar's Foreground by value band each time Value changes. Three int limits and
 * three brushes are dependency properties, with defaults 20 and red, 25 and orange, 100 and green.
 * OnValueChanged compares the new value against BadSignalMax and AverageSignalMax to choose the
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// There is no reason that I can see that this can't extend Visual or
    /// beyond, so any UIElement should work.
    /// </summary>
    public class SignalProgressBar : ProgressBar
    {
        /// <summary>
        /// Registered as dependency properties so the limits and brushes can be set from styles or
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty BadSignalMaxProperty = DependencyProperty.Register(
            "BadSignalMax", typeof(int), typeof(SignalProgressBar), new UIPropertyMetadata(20));
        public static readonly DependencyProperty BadSignalProperty = DependencyProperty.Register(
            "BadSignal", typeof(Brush), typeof(SignalProgressBar), new UIPropertyMetadata(Brushes.Red));

        public int BadSignalMax
        {
            get { return (int)base.GetValue(BadSignalMaxProperty); }
            set { SetValue(BadSignalMaxProperty, value); }
        }

        public Brush BadSignal
        {
            get { return (Brush)base.GetValue(BadSignalProperty); }
            set { SetValue(BadSignalProperty, value); }
        }

        public static readonly DependencyProperty AverageSignalMaxProperty = DependencyProperty.Register(
            "AverageSignalMax", typeof(int), typeof(SignalProgressBar), new UIPropertyMetadata(25));
        public static readonly DependencyProperty AverageSignalProperty = DependencyProperty.Register(
            "AverageSignal", typeof(Brush), typeof(SignalProgressBar), new UIPropertyMetadata(Brushes.Orange));

        public int AverageSignalMax
        {
            get { return (int)base.GetValue(AverageSignalMaxProperty); }
            set { SetValue(AverageSignalMaxProperty, value); }
        }
        public Brush AverageSignal
        {
            get { return (Brush)base.GetValue(AverageSignalProperty); }
            set { SetValue(AverageSignalProperty, value); }
        }

        public static readonly DependencyProperty GoodSignalMaxProperty = DependencyProperty.Register(
            "GoodSignalMax", typeof(int), typeof(SignalProgressBar), new UIPropertyMetadata(100));
        public static readonly DependencyProperty GoodSignalProperty = DependencyProperty.Register(
            "GoodSignal", typeof(Brush), typeof(SignalProgressBar), new UIPropertyMetadata(Brushes.Green));

        public int GoodSignalMax
        {
            get { return (int)base.GetValue(GoodSignalMaxProperty); }
            set { SetValue(GoodSignalMaxProperty, value); }
        }

        public Brush GoodSignal
        {
            get { return (Brush)base.GetValue(GoodSignalProperty); }
            set { SetValue(GoodSignalProperty, value); }
        }

        /// <summary>
        /// Only a change of Value recolors the bar, so changing a limit or brush keeps the current
        /// Foreground until Value next changes. Foreground is set as a local value, which takes
        /// precedence over one set by a style.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // With the defaults, 20 gives the bad brush, 22 the average brush and 30 or 150 the
            // good brush. If AverageSignalMax is not above BadSignalMax, no value reaches the
            // average band.
            if (newValue <= BadSignalMax)
                this.Foreground = BadSignal;
            else if (newValue > BadSignalMax &&
                newValue <= AverageSignalMax)
                this.Foreground = AverageSignal;
            else
                this.Foreground = GoodSignal;
        }


    }
}
