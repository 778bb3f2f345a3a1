/*
 * Models one logger for binding: its serial, selection and group flags, a list of epoch view
 * models, and a command that flips the selection. Each setter stores its value and then raises a
 * property-change notification. The IsSelected setter also raises Logfuncselected, so a subscriber
 * learns of every selection change, whether it came from SelectCommand or from code.
 */
using System;
using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class LoggerViewModel : ViewModel
    {
        private long m_Serial;

        private bool m_IsSelected = false;

        private bool m_IsInGroup;

        private ContextCollection<EpochViewModel> m_EpochList;

        private RelayCommand m_SelectCommand;

        public event EventHandler Logfuncselected;

        public long Serial
        {
            get
            {
                return m_Serial;
            }
            set
            {
                m_Serial = value;
                // The display name is the serial in uppercase hexadecimal, e.g. 255 gives "FF" and
                // 4096 gives "1000"; a negative serial prints its 64-bit two's-complement form, so
                // -1 gives sixteen F's.
                DisplayName = value.ToString("X");
                OnPropertyChanged(() => Serial);
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
                OnPropertyChanged(() => IsSelected);
                // Runs on every assignment, even when the value is unchanged, and only after the
                // property notification, so handlers already see the new value.
                OnLogfuncselected();
            }
        }

        public bool IsInGroup
        {
            get
            {
                return m_IsInGroup;
            }
            set
            {
                m_IsInGroup = value;
                OnPropertyChanged(() => IsInGroup);
            }
        }

        public ContextCollection<EpochViewModel> EpochList
        {
            get
            {
                return m_EpochList;
            }
            set
            {
                m_EpochList = value;
                OnPropertyChanged(() => EpochList);
            }
        }

        public RelayCommand SelectCommand
        {
            get
            {
                return m_SelectCommand;
            }
            set
            {
                m_SelectCommand = value;
                OnPropertyChanged(() => SelectCommand);
            }
        }

        public LoggerViewModel()
        {
            // The parameter is ignored; each execution toggles IsSelected, which in turn raises
            // Logfuncselected.
            SelectCommand = new RelayCommand(delegate (object p)
            {
                ChangeSelection();
            });
        }

        private void ChangeSelection()
        {
            IsSelected = !IsSelected;
        }

        public void OnLogfuncselected()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null test and the call cannot leave a null to invoke.
            EventHandler logfuncselected = Logfuncselected;
            if (logfuncselected != null)
            {
                logfuncselected(this, EventArgs.Empty);
            }
        }
    }
}
