using System;
using System.Windows;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The windows the shell opens for a chart, a histogram or a comment. The only part of the
    /// shell that touches WPF types, and only in method bodies, so the rest loads where WPF is
    /// absent.
    /// </summary>
    public partial class ShellViewModel
    {
        [MediatorMessageSink(MessageKeys.DisplayChartWindow)]
        public void DisplayChartWindow(ViewModel chart)
        {
            OnContext(() => ShowWindow(chart, null));
        }

        [MediatorMessageSink(MessageKeys.DisplayHistoWindow)]
        public void DisplayHistoWindow(ViewModel histogram)
        {
            OnContext(() => ShowWindow(histogram, null));
        }

        /// <summary>
        /// Closing the comment window posts UpdateCommentToolTip, so the report shows the saved text.
        /// </summary>
        [MediatorMessageSink(MessageKeys.DisplayCommentWindow)]
        public void DisplayCommentWindow(ViewModel comment)
        {
            OnContext(() => ShowWindow(comment, () => Mediator.PostMessage(MessageKeys.UpdateCommentToolTip)));
        }

        /// <summary>
        /// Opens a window over the main window showing the view model through its DataTemplate.
        /// </summary>
        private void ShowWindow(ViewModel content, Action onClosed)
        {
            var window = new Window
            {
                Content = content,
                Title = content.DisplayName,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 900,
                Height = 600
            };
            window.SetResourceReference(Window.BackgroundProperty, "BackgroundBrush");
            content.RequestClose += (s, e) => window.Close();
            if (onClosed != null)
            {
                window.Closed += (s, e) => onClosed();
            }
            window.Show();
        }
    }
}
