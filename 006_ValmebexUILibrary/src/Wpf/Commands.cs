/*
 * Provides an attached integer property that, once set to a positive number of milliseconds on an
 * element, starts a DispatcherTimer for that element whose every tick raises CommandManager's
 * RequerySuggested so command sources re-check CanExecute. The change callback keeps a static
 * dictionary from element to timer, guarded by a lock. Setting zero or a negative value stops that
 * element's timer and drops its entry, so an element stays referenced by the dictionary until
 * then.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Generic;

namespace Valmebex.UILibrary.Wpf
{
    public class Commands
    {
        #region fields

        /// <summary>
        /// Serializes every read and write of the timers dictionary made by the change callback.
        /// </summary>
        private static object padlock = new object();
        /// <summary>
        /// Holds at most one timer per element; entries exist only while that element's value is
        /// positive.
        /// </summary>
        private static Dictionary<DependencyObject, DispatcherTimer> timers =
            new Dictionary<DependencyObject, DispatcherTimer>();

        /// <summary>
        /// Represents the invalidation timer, in milliseconds
        /// </summary>
        public static readonly DependencyProperty InvalidateTimerProperty =
          DependencyProperty.RegisterAttached
          (
            "InvalidateTimer",
            typeof(Int32),
            typeof(Commands),
            new UIPropertyMetadata(-1, InvalidateTimerChanged)
          );

        #endregion

        #region properties

        /// <summary>
        /// This might be useful if we want to provide an entire collection of commands with
        /// invalidation support, such as a commanding framework. Unused.
        /// </summary>
        private class DispatcherTimerEntry
        {
            public DispatcherTimerEntry(DispatcherTimer timer)
            {
                this.Timer = timer;
            }

            public int Subscribers { get; set; }
            public DispatcherTimer Timer { get; set; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns the invalidation timer, in milliseconds
        /// </summary>
        public static int GetInvalidateTimer(DependencyObject obj)
        {
            return (int)obj.GetValue(InvalidateTimerProperty);
        }

        /// <summary>
        /// Sets the invalidation timer, in milliseconds
        /// </summary>
        public static void SetInvalidateTimer(DependencyObject obj, int value)
        {
            obj.SetValue(InvalidateTimerProperty, value);
        }

        private static void InvalidateTimerChanged
          (DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            lock (padlock)
            {
                DispatcherTimer timer = null;

                // Reusing an existing timer means a change from 500 to 1000 just retunes and
                // restarts it instead of adding a second timer.
                if (timers.ContainsKey(sender)) timer = timers[sender];

                if ((int)args.NewValue > 0)
                {
                    if (timer == null)
                    {
                        // Created on the element's own Dispatcher, so ticks run on that element's
                        // UI thread.
                        timer = new DispatcherTimer(DispatcherPriority.Normal, sender.Dispatcher);
                        timer.Tick += new EventHandler(entry_Tick);
                    }
                    timer.Interval = TimeSpan.FromMilliseconds((int)args.NewValue);
                    timer.Start();
                    // Indexer assignment adds or overwrites, so repeated positive values never
                    // create a duplicate entry.
                    timers[sender] = timer;
                }
                else if (timer != null)
                {
                    // A value of 0 or the default -1 stops ticking; if the element has no timer,
                    // this branch is skipped and nothing happens.
                    timer.Stop();
                    timers.Remove(sender);
                }
            }
        }

        private static void entry_Tick(object sender, EventArgs e)
        {
            // The requery is global, so several elements with timers each add their own requery
            // calls regardless of which element owns the tick.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
    }
}
