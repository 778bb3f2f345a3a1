/*
 * A spin-box control that keeps a decimal Value within Minimum and Maximum and can round it to
 * DecimalPlaces; all of these are dependency properties. Up and Down routed commands are bound in
 * each instance's constructor. They add or subtract Step and pass the result through
 * ConstrainToRange, the same rule that Value uses as its coercion callback. Changing Minimum
 * re-coerces Maximum and then Value, changing Maximum re-coerces Value, and changing DecimalPlaces
 * re-coerces all three, which keeps rounding and range consistent. Every change of the effective
 * Value raises ValueChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Valmebex.UILibrary.Wpf
{
    public class NumericUpDown : Control
    {
        /// <summary>
        /// Each of these identifiers is assigned once in the static constructor below, before any
        /// instance exists.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty StepProperty;
        public static readonly DependencyProperty WrapProperty;
        public static readonly DependencyProperty DecimalPlacesProperty;

        /// <summary>
        /// Created once in the static constructor and shared by every instance; each instance binds
        /// it in its own constructor, so executing it affects only the control the command routes
        /// to.
        /// </summary>
        private static RoutedUICommand m_UpCommand = null;
        public static RoutedUICommand UpCommand
        {
            get
            {
                return NumericUpDown.m_UpCommand;
            }
        }

        private static RoutedUICommand m_DownCommand = null;
        public static RoutedUICommand DownCommand
        {
            get
            {
                return NumericUpDown.m_DownCommand;
            }
        }

        /// <summary>
        /// Raised by OnValueChanged, with the control itself as the sender, after the effective
        /// Value changes, whether by a set, a binding, a command or re-coercion, and only when
        /// handlers are attached.
        /// </summary>
        public event ValueChangedDelegate ValueChanged;
        public delegate void ValueChangedDelegate(NumericUpDown sender);

        static NumericUpDown()
        {
            // Value defaults to 0 and binds two-way by default. On each set, ValidateValue runs
            // first, then ConstrainToRange coerces the value, and then OnValueChanged fires if the
            // effective value differs.
            NumericUpDown.ValueProperty =
                DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown),
                new FrameworkPropertyMetadata((decimal)0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(NumericUpDown.OnValueChanged),
                    new CoerceValueCallback(NumericUpDown.ConstrainToRange)),
                new ValidateValueCallback(NumericUpDown.ValidateValue));

            // Maximum defaults to decimal.MaxValue and Minimum to decimal.MinValue, so an
            // unconfigured control is limited only by the decimal range.
            NumericUpDown.MaximumProperty =
                DependencyProperty.Register("Maximum", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata(decimal.MaxValue, new PropertyChangedCallback(OnMaximumChanged),
                    new CoerceValueCallback(NumericUpDown.OnCoerceMaximum)));

            NumericUpDown.MinimumProperty =
                DependencyProperty.Register("Minimum", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata(decimal.MinValue, new PropertyChangedCallback(OnMinimumChanged),
                new CoerceValueCallback(NumericUpDown.OnCoerceMinimum)));

            NumericUpDown.StepProperty =
                DependencyProperty.Register("Step", typeof(decimal), typeof(NumericUpDown),
                new PropertyMetadata((decimal)1));

            NumericUpDown.WrapProperty =
                DependencyProperty.Register("Wrap", typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(true));

            // DecimalPlaces defaults to -1, which the coercion callbacks treat as no rounding; a
            // value of 0 or more rounds Minimum, Maximum and Value to that many places.
            NumericUpDown.DecimalPlacesProperty =
                DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericUpDown),
                new UIPropertyMetadata(-1, new PropertyChangedCallback(NumericUpDown.DecimalPlacesChanged),
                    new CoerceValueCallback(OnCoerceDecimalPlaces)));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown),
                new FrameworkPropertyMetadata(typeof(NumericUpDown)));

            // The display text for both commands comes from the library's localized string
            // resources.
            NumericUpDown.m_UpCommand = new RoutedUICommand("Increase",
                Valmebex.UILibrary.Wpf.Resources.String_NumericUpDown_Increase, typeof(NumericUpDown));
            NumericUpDown.m_DownCommand = new RoutedUICommand("Decrease",
                Valmebex.UILibrary.Wpf.Resources.String_NumericUpDown_Decrease, typeof(NumericUpDown));
        }

        public NumericUpDown()
            : base()
        {
            // Bound per instance, so that Up and Down commands raised by elements inside this
            // control route up the element tree to these handlers.
            CommandBinding upCommandBinding = new CommandBinding(NumericUpDown.UpCommand, UpCommand_Executed);
            CommandBinding downCommandBinding = new CommandBinding(NumericUpDown.DownCommand, DownCommand_Executed);

            CommandBindings.Add(upCommandBinding);
            CommandBindings.Add(downCommandBinding);
        }

        private void NumericUpDown_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.Capture(null);
        }

        private void NumericUpDown_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.Capture(this, CaptureMode.Element);
        }

        #region Events
        /// <summary>
        /// Handles mouse wheel events on both the textbox and button control.
        /// </summary>
        public virtual void OnMouseWheelChanged(object param, MouseWheelEventArgs args)
        {
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// Handles commands for the Up element.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="args"></param>
        private void UpCommand_Executed(object param, ExecutedRoutedEventArgs args)
        {
            // Steps up and clamps by the same rule as coercion: with Value 9, Step 2 and Maximum
            // 10, the sum 11 becomes 10. A negative Step makes this step down instead.
            decimal newValue = Value + Step;
            Value = (decimal)NumericUpDown.ConstrainToRange(this, newValue);
        }

        /// <summary>
        /// Handles commands for the Down element.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="args"></param>
        private void DownCommand_Executed(object param, ExecutedRoutedEventArgs args)
        {
            // Mirror of the up step: with Value 0.5, Step 1 and Minimum 0, the result -0.5 becomes
            // 0.
            decimal newValue = Value - Step;
            Value = (decimal)NumericUpDown.ConstrainToRange(this, newValue);
        }

        private void MouseWheel_Moved(object param, MouseWheelEventArgs args)
        {
            this.OnMouseWheelChanged(param, args);
            if (!this.IsMouseOver)
                args.Handled = true;

            if (!args.Handled)
            {
                if (args.Delta > 0)
                    Value += Step;
                else
                    if (args.Delta < 0)
                    Value -= Step;
            }
        }

        private void CanExecuteCommands(object parameters, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validation callback for Value: the boxed value is turned into current-culture text and
        /// accepted only when that text parses as a double.
        /// </summary>
        private static bool ValidateValue(object textValue)
        {
            double tempValue = 0;

            if (double.TryParse(textValue.ToString(), out tempValue))
                return true;
            else
                return false;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Handles the raising of the <see cref="NumericUpDown.ValueChanged"/> event.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            if (upDown.ValueChanged != null)
                upDown.ValueChanged(upDown);
        }

        /// <summary>
        /// Handles the upper constraint of the <see cref="NumericUpDown.Value"/> property.
        /// </summary>
        private static object ConstrainToRange(DependencyObject sender, object value)
        {
            // Coercion for Value rounds first and then clamps, so the result stays within the
            // range. Math.Round here rounds halves to even, so with DecimalPlaces 1 the value 2.25
            // becomes 2.2. With DecimalPlaces 1 and Maximum 5, the value 5.06 rounds to 5.1 and
            // then clamps to 5. Minimum is checked first, which cannot conflict with Maximum
            // because Maximum is coerced to be at least Minimum.
            NumericUpDown upDown = sender as NumericUpDown;
            decimal newValue = (decimal)value;

            // handle decimal placement
            if (upDown.DecimalPlaces > -1)
            {
                newValue = Math.Round(newValue, upDown.DecimalPlaces);
            }

            if (newValue < upDown.Minimum)
            {
                return upDown.Minimum;
            }
            if (newValue > upDown.Maximum)
            {
                return upDown.Maximum;
            }

            return newValue;
        }

        private static decimal GetOverlap(decimal threshold, decimal value)
        {
            // gets offset between a value and the next increment.
            // ex: 1.1 has an overlap of .1 with an increment of 1
            // 8.234 has an overlap of .234 with an increment of 1
            return Decimal.Subtract(Math.Abs(threshold - value), 1);
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// The setter goes through validation and coercion, so reading Value right after a set can
        /// return a different, clamped or rounded number.
        /// </summary>
        public decimal Value
        {
            get
            {
                return (decimal)this.GetValue(NumericUpDown.ValueProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.ValueProperty, value);
            }
        }

        /// <summary>
        /// Re-running Value's coercion starts from the value last requested, not the clamped one.
        /// If 12 was set while Maximum was 10, Value showed 10; raising Maximum to 15 brings Value
        /// back to 12.
        /// </summary>
        private static void OnMaximumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            upDown.CoerceValue(NumericUpDown.ValueProperty);
        }

        /// <summary>
        /// Rounds the requested Maximum and then never lets it fall below Minimum: with Minimum 5,
        /// setting Maximum to 3 leaves Maximum at 5.
        /// </summary>
        private static object OnCoerceMaximum(DependencyObject sender, object value)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            decimal maximum = (decimal)value;

            // handle decimal placement
            if (upDown.DecimalPlaces > -1)
                maximum = Math.Round(maximum, upDown.DecimalPlaces);

            // constrain minimum to maximum
            if (maximum < upDown.Minimum)
                return upDown.Minimum;
            else
                return maximum;

        }

        public decimal Maximum
        {
            get
            {
                return (decimal)this.GetValue(NumericUpDown.MaximumProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.MaximumProperty, value);
            }
        }

        /// <summary>
        /// Minimum is only rounded, never compared with Maximum; their ordering is kept by
        /// Maximum's coercion, which OnMinimumChanged re-runs.
        /// </summary>
        private static object OnCoerceMinimum(DependencyObject sender, object value)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            decimal minimum = (decimal)value;

            // handle decimal placement
            if (upDown.DecimalPlaces > -1)
                minimum = Math.Round(minimum, upDown.DecimalPlaces);

            return minimum;
        }

        /// <summary>
        /// Maximum is re-coerced first because a raised Minimum may lift it, and Value is then
        /// clamped against both. With range 0 to 10 and Value 3, setting Minimum to 20 makes
        /// Maximum 20 and Value 20. Setting Minimum back to 0 restores 10 and 3.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown upDown = sender as NumericUpDown;
            upDown.CoerceValue(NumericUpDown.MaximumProperty);
            upDown.CoerceValue(NumericUpDown.ValueProperty);
        }

        public decimal Minimum
        {
            get
            {
                return (decimal)this.GetValue(NumericUpDown.MinimumProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.MinimumProperty, value);
            }
        }

        /// <summary>
        /// Step is added or subtracted as it is; a Step of zero makes the commands leave Value
        /// unchanged.
        /// </summary>
        public decimal Step
        {
            get
            {
                return (decimal)this.GetValue(NumericUpDown.StepProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.StepProperty, value);
            }
        }

        public bool Wrap
        {
            get
            {
                return (bool)this.GetValue(NumericUpDown.WrapProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.WrapProperty, value);
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return (int)this.GetValue(NumericUpDown.DecimalPlacesProperty);
            }
            set
            {
                this.SetValue(NumericUpDown.DecimalPlacesProperty, value);
            }
        }

        /// <summary>
        /// Clamps anything below -1 to -1, so a setting of -5 behaves as no rounding.
        /// </summary>
        private static object OnCoerceDecimalPlaces(DependencyObject sender, object value)
        {
            if (value is int)
            {
                int val = (int)value;
                if (val < -1)
                    return -1;

                return value;
            }
            else
                return 0;
        }

        /// <summary>
        /// Re-coerces all three so they share the new precision. Changing DecimalPlaces to 0 with
        /// Minimum 0.4, Value 2.5 and Maximum 7.5 gives 0, 2 and 8, because halves round to even.
        /// Coercion starts from the values last requested, so setting DecimalPlaces back to -1
        /// restores 0.4, 2.5 and 7.5.
        /// </summary>
        private static void DecimalPlacesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as NumericUpDown).CoerceValue(NumericUpDown.MinimumProperty);
            (sender as NumericUpDown).CoerceValue(NumericUpDown.ValueProperty);
            (sender as NumericUpDown).CoerceValue(NumericUpDown.MaximumProperty);
        }
        #endregion
    }
}
