/*
 * Extension helpers for WPF objects and dispatchers: reading and writing dependency properties
 * from any thread, comparing nullable booleans, running queued dispatcher work, calling delegates
 * on an object's UI thread, walking up the visual tree, and rendering an element to a bitmap. When
 * the caller is not on the object's dispatcher thread, the cross-thread helpers pass themselves to
 * Dispatcher.Invoke. The rerun call then takes the direct path on the owning thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Valmebex.UILibrary.Wpf
{
    public static class Extensions
    {
        /// <summary>
        /// These delegate types match the helper signatures, so each helper can hand itself to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate T FindAncestorDelegate<T>(DependencyObject dependancyObject) where T : UIElement;
        private delegate object GetValueCrossThreadDelegate(DependencyObject source, DependencyProperty property);
        private delegate void SetValueCrossThreadDelegate(DependencyObject source, DependencyProperty property, object newValue);
        /// <summary>
        /// DoEvents runs this callback, and setting Continue to false ends the nested frame that
        /// PushFrame started.
        /// </summary>
        private static SendOrPostCallback continueFrame = delegate (object p)
        {
            (p as DispatcherFrame).Continue = false;
        };

        #region Getting & Setting Values and Dispatchers
        public static object GetValueCrossThread(this DependencyObject source, DependencyProperty property)
        {
            if (source.Dispatcher.Thread != Thread.CurrentThread)
            {
                // This condition is false only when shutdown has both started and finished; in
                // that case null is returned instead of invoking.
                if (!source.Dispatcher.HasShutdownStarted || !source.Dispatcher.HasShutdownFinished)
                    return source.Dispatcher.Invoke(new GetValueCrossThreadDelegate(GetValueCrossThread), source, property);
                else
                    return null;
            }
            else
            {
                return source.GetValue(property);
            }
        }

        public static void SetValueCrossThread(this DependencyObject source, DependencyProperty property, object newValue)
        {
            if (source.Dispatcher.Thread != Thread.CurrentThread)
            {
                // Invoke is synchronous, so the value is set before this call returns.
                source.Dispatcher.Invoke(new SetValueCrossThreadDelegate(SetValueCrossThread), source, property, newValue);
            }
            else
            {
                source.SetValue(property, newValue);
            }
        }
        #endregion

        #region Compare values and Calls on non-main threads
        public static bool EqualsIndeterminate(this bool? item, bool? compareItem)
        {
            // Null on either side counts as a match: null against true gives true, while true
            // against false gives false.
            if (!item.HasValue || !compareItem.HasValue) return true;
            return item.Value == compareItem.Value;
        }

        public static void DoEvents(this System.Windows.Threading.DispatcherObject obj)
        {
            obj.Dispatcher.DoEvents();
        }

        public static void DoEvents(this Dispatcher dispatcher)
        {
            DispatcherFrame frame = new DispatcherFrame();
            // Background is a lower priority than input and render, so the frame handles
            // higher-priority queued work before continueFrame stops it.
            dispatcher.BeginInvoke(DispatcherPriority.Background, continueFrame, frame);
            Dispatcher.PushFrame(frame);
        }
        #endregion//Extensions or compare values and DispatcherObjects

        #region Invoke methods
        public static void Invoke(this DependencyObject uiObject, Delegate method, params object[] parameters)
        {
            // On the owning thread the delegate runs directly; DynamicInvoke wraps any exception
            // it throws in a TargetInvocationException.
            if (uiObject.CheckAccess())
            {
                method.DynamicInvoke(parameters);
            }
            else
            {
                uiObject.Dispatcher.Invoke(method, parameters);
            }
        }

        public static void BeginInvoke(this DependencyObject uiObject, Delegate method, params object[] parameters)
        {
            // The call is always queued, even from the owning thread, and returns without waiting.
            uiObject.Dispatcher.BeginInvoke(method, parameters);
        }
        #endregion

		public static T FindAncestor<T>(this DependencyObject dependencyObject)
			where T : UIElement
		{
			// The search is marshalled to the owning thread because VisualTreeHelper must run
			// there.
			if (!dependencyObject.Dispatcher.CheckAccess()) return (T)dependencyObject.Dispatcher.Invoke(new FindAncestorDelegate<T>(FindAncestor<T>), dependencyObject);

			List<DependencyObject> history = new List<DependencyObject>();
			DependencyObject returnInstance = dependencyObject;
			// The walk starts at the parent, so the object itself never matches; it returns null
			// once the root is passed with no T found.
			do
			{
				returnInstance = VisualTreeHelper.GetParent(returnInstance);
				if (returnInstance != null) history.Add(returnInstance);
			} while (returnInstance != null && !(returnInstance is T));
			return returnInstance as T;
		}

		/// <summary>
		/// Renders the given FrameworkElement as a RenderTargetBitmap.
		/// </summary>
		public static RenderTargetBitmap RenderToBitmap(this UIElement element)
		{
			// An identity ScaleTransform renders the element at its actual size.
			return RenderToBitmap(element, new ScaleTransform());
		}

		/// <summary>
		/// Renders the given FrameworkElement as a RenderTargetBitmap.
		/// </summary>
		/// <param name="scale">Specifies the scale at which to render.</param>
		public static RenderTargetBitmap RenderToBitmap(this UIElement element, ScaleTransform scale)
		{
			DrawingVisual drawingVisual = new DrawingVisual();
			VisualBrush visualBrush = new VisualBrush(element);

			using (DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				drawingContext.PushTransform(scale);

				// The rectangle covers the element's RenderSize and is painted with a VisualBrush
				// of the element; the pen stroke widens the content bounds.
				drawingContext.DrawRectangle(
					visualBrush, new Pen(Brushes.Black, 1), new Rect(element.RenderSize));

				drawingContext.Pop();
				drawingContext.Close();
			}

			// Each pixel dimension is the content bound rounded up, so 100.4 wide becomes 101; at
			// 96 DPI, one device-independent unit maps to one pixel.
			RenderTargetBitmap result = new RenderTargetBitmap(
				(int)Math.Ceiling(drawingVisual.ContentBounds.Width),
				(int)Math.Ceiling(drawingVisual.ContentBounds.Height),
				96, 96, PixelFormats.Pbgra32);
			result.Render(drawingVisual);
			return result;
		}
	}


}
