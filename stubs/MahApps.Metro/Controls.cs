// Stand-in for MahApps.Metro's MetroTabControl, MetroTabItem, ProgressRing and RangeSlider (not
// served): plain WPF controls with the members the views use, drawn with the default WPF styles.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A tab control (the plain WPF one).
    /// </summary>
    public class MetroTabControl : TabControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MetroTabItem();
        }
    }

    /// <summary>
    /// A tab (the plain WPF one).
    /// </summary>
    public class MetroTabItem : TabItem
    {
    }

    /// <summary>
    /// A busy indicator: shown while IsActive is true, collapsed otherwise. Nothing spins.
    /// </summary>
    public class ProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsActiveChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// A slider with a lower and an upper value between Minimum and Maximum. The stand-in has no
    /// thumbs of its own: the values are set by code or binding and kept in order and in range.
    /// </summary>
    public class RangeSlider : RangeBase
    {
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged, CoerceLower));

        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged, CoerceUpper));

        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(int), typeof(RangeSlider),
            new PropertyMetadata(0));

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        /// <summary>
        /// Milliseconds the real control waits before reporting a drag; kept for the XAML.
        /// </summary>
        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            CoerceValue(LowerValueProperty);
            CoerceValue(UpperValueProperty);
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            CoerceValue(LowerValueProperty);
            CoerceValue(UpperValueProperty);
        }

        private static object CoerceLower(DependencyObject d, object value)
        {
            RangeSlider slider = (RangeSlider)d;
            return Math.Max(slider.Minimum, Math.Min((double)value, slider.Maximum));
        }

        private static object CoerceUpper(DependencyObject d, object value)
        {
            RangeSlider slider = (RangeSlider)d;
            return Math.Max(slider.Minimum, Math.Min((double)value, slider.Maximum));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider slider = (RangeSlider)d;
            // The pair is kept ordered: a lower value above the upper one moves the upper one.
            if (e.Property == LowerValueProperty && slider.LowerValue > slider.UpperValue)
            {
                slider.UpperValue = slider.LowerValue;
            }
            else if (e.Property == UpperValueProperty && slider.UpperValue < slider.LowerValue)
            {
                slider.LowerValue = slider.UpperValue;
            }
        }
    }
}
