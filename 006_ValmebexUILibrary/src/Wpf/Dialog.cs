using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Valmebex.UILibrary.Wpf;
using System.Threading;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Represents a Dialog.
    /// </summary>
    public class Dialog : HeaderedContentControl
    {
        #region Statics
        /// <summary>
        /// The DependencyProperty for the "Details" member
        /// </summary>
        public static DependencyProperty DetailsProperty =
            DependencyProperty.Register("Details", typeof(object), typeof(Dialog), 
            new PropertyMetadata(null, new PropertyChangedCallback(OnDetailsChanged)));

        /// <summary>
        /// The key is private, so the Buttons array can only be set from inside this class, and in
        /// the shown code only by the constructor.
        /// </summary>
        private static DependencyPropertyKey ButtonsPropertyKey =
            DependencyProperty.RegisterReadOnly("Buttons", typeof(DialogButtonInfo[]), typeof(Dialog), 
            new PropertyMetadata(null));

        /// <summary>
        /// The DependencyProperty for the "Buttons" member
        /// </summary>
        public static DependencyProperty ButtonsProperty = ButtonsPropertyKey.DependencyProperty;

        /// <summary>
        /// The DependencyProperty for the "ShowDetails" member
        /// </summary>
        public static DependencyProperty ShowDetailsProperty =
            DependencyProperty.Register("ShowDetails", typeof(bool), typeof(Dialog), new PropertyMetadata(false));

        /// <summary>
        /// The DependencyProperty for the "DialogContentSelector" member
        /// </summary>
        public static DependencyProperty DialogContentSelectorProperty =
            DependencyProperty.Register("DialogContentSelector", typeof(DataTemplateSelector), typeof(Dialog), new PropertyMetadata(new DataTemplateSelector()));

        // "Details" changed callback.
        private static void OnDetailsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Setting Details forces ShowDetails, so any value assigned to ShowDetails directly is
            // overwritten on the next Details change.
            Dialog d = (Dialog)sender;
            // Details is shown when it is non-null and not an empty string; any non-string object,
            // even one whose text is empty, counts as present.
            if (d.Details as string != "" && d.Details != null)
            {
                d.ShowDetails = true;
            }
            else
                d.ShowDetails = false;
        }

        /// <summary>
        /// Overrides the default style key so that the Dialog class uses its own default style.
        /// </summary>
        static Dialog()
        {
            // Without this override the control would pick up the HeaderedContentControl style
            // instead of the Dialog default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        #endregion

        #region Members

        /// <summary>
        /// Created unsignaled, so WaitOne blocks until something else calls Set; being auto-reset,
        /// each Set releases only one waiter.
        /// </summary>
        private AutoResetEvent m_WaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Gets or sets a dialog's associated details.
        /// </summary>
        public object Details
        {
            get
            {
                return GetValue(DetailsProperty);
            }
            set
            {
                SetValue(DetailsProperty, value);
            }
        }

        /// <summary>
        /// Gets a list of <see cref="DialogButtonInfo"/> which are the associated buttons of a the dialog.
        /// </summary>
        public DialogButtonInfo[] Buttons
        {
            get
            {
                return GetValue(ButtonsProperty) as DialogButtonInfo[];
            }
        }

        /// <summary>
        /// Indicates whether "Details" are visible.
        /// </summary>
        public bool ShowDetails
        {
            get
            {
                return (bool)GetValue(ShowDetailsProperty);
            }
            set
            {
                SetValue(ShowDetailsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <c>DataTemplateSelector</c> which allows for the assignment
        /// of a specific <c>DataTemplate</c> to a given instance of the dialog's content. The default
        /// value is set to <c>null</c> which means that no specific <c>DataTemplate</c> will
        /// be enforced and that an attempt to locate an existing <c>DataTemplate</c> resource
        /// for the given dialog content will be performed. If none can be found, the default
        /// presentation of the dialog content will be used, which is the <c>ToString()</c> override
        /// of the dialog content.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public DataTemplateSelector DialogContentSelector
        {
            get { return (DataTemplateSelector)GetValue(DialogContentSelectorProperty); }
            set { SetValue(DialogContentSelectorProperty, value); }
        }

        private DialogResult result;

        /// <summary>
        /// Returns the result of the dialog which shows the user's response to the dialog. The property is read-only.
        /// </summary>
        public DialogResult Result { get => result; private set => result = value; }
        
        /// <summary>
        /// Returns the associated <c>DialogHost</c> that houses the dialog. The property is read-only.
        /// </summary>
        [System.ComponentModel.Bindable(false)]
        public DialogHost Host
        {
            get
            {
                // A dialog that has no entry in HostList has no host and yields null.
                if (DialogHost.HostList.ContainsKey(this))
                    return DialogHost.HostList[this];
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns a value which indicates whether the dialog is shown. The property is read-only.
        /// </summary>
        [System.ComponentModel.Bindable(false)]
        public bool IsShown
        {
            get
            {
                // True only when the dialog has an entry in HostList and that entry is non-null.
                if (!DialogHost.HostList.ContainsKey(this))
                    return false;
                else
                    return DialogHost.HostList[this] != null;
            }
        }

        internal AutoResetEvent WaitHandle
        {
            get
            {
                return m_WaitHandle;
            }
        }

        /// <summary>
        /// Occurs when a dialog is closed. This event fires before the host closes the dialog.
        /// </summary>
        internal event EventHandler<DialogClosedEventArgs> DialogClosed;
        /// <summary>
        /// Occurs when a dialog is closing. This event fires when the dialog is about to be closed.
        /// </summary>
        public event EventHandler<DialogClosingEventArgs> DialogClosing;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Dialog"/> class.
        /// </summary>
        public Dialog()
        {
            // Result is never null after construction, even before the dialog is closed.
            Result = new DialogResult();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dialog"/> class
        /// with specified header, content, and buttons.
        /// </summary>
        /// <param name="header">The dialog's header.</param>
        /// <param name="content">The dialog's content.</param>
        /// <param name="buttons">The dialog's associated buttons</param>
        public Dialog(object header, object content, IEnumerable<DialogButtonInfo> buttons)
            : this()
        {
            this.Header = header;
            this.SetValue(ContentProperty, content);
            // A null buttons argument leaves Buttons null. ToArray keeps a copy, so later changes
            // to the caller's sequence do not reach the dialog.
            if(buttons != null)
            this.SetValue(ButtonsPropertyKey, buttons.ToArray());
            // Button clicks are only routed to OnButtonPressed by the constructors that take
            // arguments; the parameterless constructor never hooks this handler.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonPressed));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dialog"/> class
        /// with specified header, content, details, and buttons.
        /// </summary>
        /// <param name="header">The dialog's header.</param>
        /// <param name="content">The dialog's content.</param>
        /// <param name="details">The dialog's details.</param>
        /// <param name="buttons">The dialog's associated buttons</param>
        public Dialog(object header, object content, object details, IEnumerable<DialogButtonInfo> buttons)
            : this(header, content, buttons) => SetValue(DetailsProperty, details);

        #endregion

        #region Methods

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        public void CloseDialog() => CloseDialog(null);

        /// <summary>
        /// Closes the dialog with specified user-defined key.
        /// </summary>
        /// <param name="key">The user-defined key. This sets the response code of the dialog as the specified key.</param>
        public void CloseDialog(object key)
        {
            // The lock only orders the callers. When the call comes from a non-UI thread, the
            // close is queued and may finish after the lock is released.
            lock (threadLock)
            {
                this.ThrowCloseEvent(this, new DialogClosedEventArgs(this, key));
            }
        }
        
        private void ThrowCloseEvent(object sender, DialogClosedEventArgs e)
        {
            // Off the UI thread this queues itself and returns at once, so Result may not be
            // updated yet when CloseDialog returns.
            if (!this.Dispatcher.CheckAccess()) { this.Dispatcher.BeginInvoke(new EventHandler<DialogClosedEventArgs>(ThrowCloseEvent), this, e); return; }
            // Result is assigned before DialogClosed is raised, so handlers already see the new
            // key.
            this.Result = new DialogResult(e.Key);
            if (this.DialogClosed != null)
            {
                DialogClosed(this, e);
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // AddedToDialog runs for every new content that implements IDialogContent; the old
            // content gets no matching notification.
            if (Content is IDialogContent)
            {
                (Content as IDialogContent).AddedToDialog(this);
            }
            base.OnContentChanged(oldContent, newContent);
        }

        internal void WaitOne() => m_WaitHandle.WaitOne();

        private object threadLock = new object();
        /// <summary>
        /// Handles the button press event.
        /// </summary>
        /// <param name="sender">The dialog sender.</param>
        /// <param name="e">The event arguments for the button being pressed.</param>
        public void OnButtonPressed(object sender, RoutedEventArgs e)
        {
            // Only clicks that come from a DialogButton are handled; other buttons inside the
            // content bubble up here and are ignored.
            DialogButton b = e.OriginalSource as DialogButton;
            if (b != null)
            {
                DialogClosingEventArgs args = new DialogClosingEventArgs(this, b.Key);
                // The content sees the press first. Setting Handled skips the DialogClosing
                // subscribers, and setting Cancel keeps the dialog open.
                if (this.Content is IDialogContent) (this.Content as IDialogContent).OnDialogButtonPressed(args);
                if (this.DialogClosing != null && !args.Handled) this.DialogClosing(this, args);
                if (!args.Cancel)
                {
                    this.ThrowCloseEvent(this, new DialogClosedEventArgs(this, b.Key));
                }
            }
        }
        #endregion
    }
}
