using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class DialogHost : ContentControl
    {
        #region Constructors
        /// <summary>
        /// Constucts a new instance of the DialogHost class.
        /// </summary>
        public DialogHost()
        {
        }

        static DialogHost()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), 
                new FrameworkPropertyMetadata(typeof(DialogHost)));
        }
        #endregion

        #region Members
        private readonly object resultLock = new object();

        private readonly object dialogsLock = new object();
        private ObservableCollection<Dialog> m_Dialogs = new ObservableCollection<Dialog>();

        /// <summary>
        /// Shared by every host, mapping each shown dialog to the host that displays it; a dialog
        /// may be registered only once or Add throws.
        /// </summary>
        internal static Dictionary<Dialog, DialogHost> HostList = new Dictionary<Dialog, DialogHost>();
        #endregion

        #region Properties
        #region Dialogs Property
        private static readonly DependencyPropertyKey HasDialogsPropertyKey =
            DependencyProperty.RegisterReadOnly("HasDialogs", typeof(bool), typeof(DialogHost),
            new PropertyMetadata(false));

        public static readonly DependencyProperty HasDialogsProperty = HasDialogsPropertyKey.DependencyProperty;

        public bool HasDialogs
        {
            get { return (bool)GetValue(HasDialogsProperty); }
            private set { SetValue(HasDialogsPropertyKey, value); }
        }
        #endregion

        #region DialogTemplate Property
        private static readonly DependencyProperty DialogTemplateProperty =
            DependencyProperty.Register( "DialogTemplate", typeof(ControlTemplate), typeof(DialogHost),
            new PropertyMetadata(null));

        public ControlTemplate DialogTemplate
        {
            get { return (ControlTemplate)GetValue(DialogTemplateProperty); }
            set { SetValue(DialogTemplateProperty, value); }
        }
        #endregion

        #region DialogItems Property
        public ObservableCollection<Dialog> Dialogs
        {
            get { return m_Dialogs; }
        }
        #endregion
        #endregion

        #region Methods
        #region Public Methods

        /// <summary>
        /// The template must contain an ItemsControl named PART_DialogItemsControl; without it this
        /// throws a null reference.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ItemsControl dialogItemsControl = GetTemplateChild("PART_DialogItemsControl") as ItemsControl;

            dialogItemsControl.ItemsSource = m_Dialogs;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Shown a dialog in a non-blocking way.
        /// </summary>
        /// <remarks>Same as calling GetNewDialog and then ShowAsync with dialog.</remarks>
        public Dialog ShowAsync(object header, object content, object details, IEnumerable<DialogButtonInfo> buttons)
        {
            Dialog newDialog = GetNewDialog(header, content, details, buttons);
            ShowMain(newDialog, true);
            return newDialog;
        }

        /// <summary>
        /// Shows an existing dialog in a non-blocking way.
        /// </summary>
        /// <remarks>Dialogs are alive as long as they are referenced by some caller.</remarks>
        public Dialog ShowAsync(Dialog dialog)
        {
            ShowMain(dialog, true);
            return dialog;
        }

        /// <summary>
        /// Shown a dialog in a blocking way. This method can only be called from a non-user interface thread.
        /// </summary>
        /// <remarks>Same as calling GetNewDialog and then Show with dialog. The method will also return a DialogResult.</remarks>
        public DialogResult Show(object header, object content, object details, IEnumerable<DialogButtonInfo> buttons)
        {
            // Blocking here would stall the dispatcher that closes the dialog, so the wait could
            // never end.
            if (Thread.CurrentThread == Dispatcher.Thread)
                 throw new Exception("Cannot show a synchronous dialog on the user interface thread.");

            Dialog newDialog = GetNewDialog(header, content, details, buttons);
            return Show(newDialog);
        }

        /// <summary>
        /// Shows an existing dialog i a blocking way. This method can only be called from a non-user interface thread.
        /// </summary>
        public DialogResult Show(Dialog dialog)
        {
            ShowMain(dialog, false);
            return dialog.Result;
        }

        /// <summary>
        /// A dialog already in the list is neither added again nor waited on, so Show then returns
        /// its current Result at once.
        /// </summary>
        private void ShowMain(Dialog dialog, bool showAsync)
        {
            bool hasDialog = false;
            lock (dialogsLock)
            {
                hasDialog = m_Dialogs.Contains(dialog);
            }

            // Add the dialog if it doesn't already exist.
            if (!hasDialog)
            {
                AddDialog(dialog);

                // Released when RemoveDialog sets the dialog's wait handle after it closes.
                if (!showAsync)
                    dialog.WaitOne();
            }
        }

        /// <summary>
        /// Returns a new dialog instance.
        /// </summary>
        public Dialog GetNewDialog(object header, object content, object details, IEnumerable<DialogButtonInfo> buttons)
        {
            // A Dialog is a UI element, so it must be created on the dispatcher thread; other
            // threads marshal the call and wait for it.
            if (!Dispatcher.CheckAccess())  
                return Dispatcher.Invoke(new AddDialogDelegate(GetNewDialog),
                    header, content, details, buttons) as Dialog;

            // Force user interface thread access above here.
            if (details == null)
                details = string.Empty;

            Dialog newDialog = new Dialog(header, content, details, buttons);

            if (DialogTemplate != null)
            {
                newDialog.Template = DialogTemplate;
            }

            // Closing the dialog removes it from the host and releases any blocked Show caller.
            newDialog.DialogClosed += Dialog_DialogClosed;

            return newDialog;
        }
        #endregion

        #region Internal Methods
        internal void AddDialog(Dialog dialog)
        {
            // AddDialog may be reached from a worker thread, so it runs synchronously on the
            // dispatcher, and takes the lock only there: a worker holding it while it waits on the
            // dispatcher would block RemoveDialog on the user interface thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new AddDelegate<Dialog>(AddDialog), dialog);
                return;
            }

            lock (dialogsLock)
            {
                m_Dialogs.Add(dialog);
            }

            HostList.Add(dialog, this);

            dialog.Focus();

            HasDialogs = true;
        }
        #endregion

        private void RemoveDialog(Dialog dialog)
        {
            lock (dialogsLock)
            {
                m_Dialogs.Remove(dialog);
                HostList.Remove(dialog);
                // Set inside the lock, so a waiting Show caller wakes only after the dialog is out
                // of both lists.
                dialog.WaitHandle.Set();
            }

            if (m_Dialogs.Count < 1)
                HasDialogs = false;
        }

        #region Event Handlers
        private void Dialog_DialogClosed(object sender, DialogClosedEventArgs args)
        {
            RemoveDialog(args.Dialog);
        }
        #endregion

        #region Delegates
        private delegate void AddDelegate<T>(T item);
        private delegate Dialog AddDialogDelegate(object header, object content, object details,
            IEnumerable<DialogButtonInfo> buttons);
        #endregion

        #endregion
    }
}
