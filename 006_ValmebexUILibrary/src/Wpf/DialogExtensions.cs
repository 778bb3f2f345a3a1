/*
 * Extension methods that let any UIElement open or build a dialog by finding its DialogHost and
 * forwarding the call to it. Every public method resolves the host through GetDialogHost first, so
 * each one throws NotSupportedException when the element is neither a DialogHost nor inside one.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public static class DialogExtensions
    {
        /// <summary>
        /// The ancestor search runs before the type check, but a target that is itself a DialogHost
        /// is returned as is, ahead of any host above it.
        /// </summary>
        private static DialogHost GetDialogHost(UIElement target)
        {
            DialogHost host = target.FindAncestor<DialogHost>();
            if (target is DialogHost) return target as DialogHost;
            if (host == null)
            {
                throw new NotSupportedException("No Visual ancestor of type DialogHost was found.");
            }
            return host;
        }

        public static Dialog ShowDialogAsync(this UIElement target, Dialog dialog)
        {
            DialogHost host = GetDialogHost(target);
            return (host).ShowAsync(dialog);
        }
        
        public static DialogResult ShowDialog(this UIElement target, Dialog dialog)
        {
            DialogHost host = GetDialogHost(target);
            return host.Show(dialog);
        }

        public static Dialog GetNewDialog(this UIElement target, object header, object content, object details, IEnumerable<DialogButtonInfo> buttons)
        {
            DialogHost host = GetDialogHost(target);
            return host.GetNewDialog(header, content, details, buttons);
        }

    }
}
