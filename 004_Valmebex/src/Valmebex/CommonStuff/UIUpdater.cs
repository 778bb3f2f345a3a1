/*
 * Applies property changes to Windows Forms controls and forms on the thread that owns them, so
 * that worker threads can update the UI. Each public method checks InvokeRequired; when it is
 * called from another thread it wraps itself in the matching private delegate and queues itself
 * with BeginInvoke. The queued call then runs on the owning thread, finds InvokeRequired false and
 * sets the property directly. Because BeginInvoke does not wait, a background caller returns
 * before the change is applied. The class holds no state, so one instance can serve any number of
 * controls.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
      public class UIUpdater
      {
            /// <summary>
            /// Each delegate mirrors the parameter list of the public method it wraps, so
            /// BeginInvoke can re-enter that method with the same arguments; SetProgress is shared
            /// by the three progress-bar setters.
            /// </summary>
            private delegate void CloseForm(Form form);
            private delegate void SetControlVisible(Control ctrl, bool value);
            private delegate void SetProgress(ProgressBar ctrl, int value);
            private delegate void SetDate(DateTimePicker ctrl, DateTime value);
            private delegate void SetCheckBox(CheckBox ctrl, bool Checked);
            private delegate void SetControlText(Control ctrl, string strText);
            private delegate void SetEnabled(Control ctrl, bool blnEnabled);
            private delegate void ShowMessageBoxForm(Form owner, string strText);
            private delegate void SetComboBox(ComboBox cmb, object value);
            public UIUpdater()
            {}

            public void Close(Form form)
            {
                  // InvokeRequired is true when the calling thread is not the one that created the
                  // form's window handle.
                  if (form.InvokeRequired)
                  {
                        CloseForm f = new CloseForm(Close);
                        // The form may still be open when this returns, because the close only
                        // happens once the owning thread processes the queued call.
                        form.BeginInvoke(f, form);
                  }
                  else
                  {
                        form.Close();
                  }
            }

            public void SetVisible(Control ctrl, bool value)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetControlVisible f = new SetControlVisible(SetVisible);
                        // For example, a worker calling SetVisible(panel, false) queues
                        // SetVisible; on the UI thread the second call takes the else branch and
                        // sets Visible to false.
                        ctrl.BeginInvoke(f, ctrl, value);
                  }
                  else
                  {
                        ctrl.Visible = value;
                  }
            }

            public void SetProgressMax(ProgressBar ctrl, int value)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetProgress f = new SetProgress(SetProgressMax);
                        ctrl.BeginInvoke(f, ctrl, value);
                  }
                  else
                  {
                        ctrl.Maximum = value;
                  }
            }

            public void SetProgressMin(ProgressBar ctrl, int value)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetProgress f = new SetProgress(SetProgressMin);
                        ctrl.BeginInvoke(f, ctrl, value);
                  }
                  else
                  {
                        ctrl.Minimum = value;
                  }
            }

            public void SetProgressValue(ProgressBar ctrl, int value)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetProgress f = new SetProgress(SetProgressValue);
                        ctrl.BeginInvoke(f, ctrl, value);
                  }
                  else
                  {
                        // ProgressBar throws ArgumentOutOfRangeException for a value outside
                        // Minimum..Maximum; when queued, that exception surfaces on the UI thread,
                        // not in the calling thread.
                        ctrl.Value = value;
                  }
            }

            public void SetDateTime(DateTimePicker ctrl, DateTime datetime)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetDate f = new SetDate(SetDateTime);
                        ctrl.BeginInvoke(f, ctrl, datetime);
                  }
                  else
                  {
                        // DateTimePicker rejects values outside its MinDate..MaxDate range with
                        // ArgumentOutOfRangeException, raised on the UI thread when the call was
                        // queued.
                        ctrl.Value = datetime;
                  }
            }

            public void SetChecked(CheckBox ctrl, bool Checked)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetCheckBox f = new SetCheckBox(SetChecked);
                        ctrl.BeginInvoke(f, ctrl, Checked);
                  }
                  else
                  {
                        ctrl.Checked = Checked;
                  }
            }

            public void SetText(Control ctrl, string strText)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetControlText f = new SetControlText(SetText);
                        ctrl.BeginInvoke(f, ctrl, strText);
                  }
                  else
                  {
                        ctrl.Text = strText;
                  }
            }

            public void EnableControl(Control ctrl, bool blnEnabled)
            {
                  if (ctrl.InvokeRequired)
                  {
                        SetEnabled f = new SetEnabled(EnableControl);
                        ctrl.BeginInvoke(f, ctrl, blnEnabled);
                  }
                  else
                  {
                        ctrl.Enabled = blnEnabled;
                  }
            }

            public void ShowMessageBox(Form owner, string strText)
            {
                  if (owner.InvokeRequired)
                  {
                        ShowMessageBoxForm f = new ShowMessageBoxForm(ShowMessageBox);
                        owner.BeginInvoke(f, owner, strText);
                  }
                  else
                  {
                        // The check skips the message when the owner was disposed between queueing
                        // and running, such as a form closed before a background report arrives.
                        if (!owner.IsDisposed)
                              MessageBox.Show(owner, strText);
                  }
            }

            public void SetComboBoxValue(ComboBox cmb, object value)
            {
                  if (cmb.InvokeRequired)
                  {
                        SetComboBox f = new SetComboBox(SetComboBoxValue);
                        cmb.BeginInvoke(f, cmb, value);
                  }
                  else
                  {
                        // Setting SelectedValue relies on the combo box's ValueMember; with an
                        // empty ValueMember WinForms throws InvalidOperationException.
                        cmb.SelectedValue = value;
                  }
                  
            }
      }
}
