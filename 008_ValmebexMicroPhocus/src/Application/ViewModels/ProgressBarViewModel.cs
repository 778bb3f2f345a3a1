/*
 * Drives a progress indicator from mediator messages. A start message resets progress to zero,
 * switches the bar to running indeterminate mode and, when given a callback, exposes that callback
 * as a cancel command. A finish message stops the bar and drops the command. Every property setter
 * raises a change notification so bound views update.
 */
using Valmebex.MVVM.Messaging;
using Valmebex.MVVM;
using System;
using System.Threading;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class ProgressBarViewModel : ViewModel
    {
        #region Fields
        SynchronizationContext m_context;
        bool m_IsIndeterminate;
        bool m_IsRunning;
        double m_ProgressPercentage;
        RelayCommand m_CancelReadbackCommand;
        #endregion Fields

        #region Properties

        public bool IsIndeterminate
        {
            get { return m_IsIndeterminate; }
            set
            {
                m_IsIndeterminate = value;
                OnPropertyChanged(() => IsIndeterminate);
            }
        }

        public bool IsRunning
        {
            get { return m_IsRunning; }
            set 
            { 
                m_IsRunning = value;
                OnPropertyChanged(() => IsRunning);
            }
        }

        public  double ProgressPercentage
        {
            get { return m_ProgressPercentage; }
            set
            {
                m_ProgressPercentage = value;
                OnPropertyChanged(() => ProgressPercentage);
            }
        }


        public RelayCommand CancelReadbackCommand
        {
            get { return m_CancelReadbackCommand; }
            set 
            {
                m_CancelReadbackCommand = value;
                OnPropertyChanged(() => CancelReadbackCommand);
            }
        }
        #endregion Properties

        #region Constructor
        public ProgressBarViewModel(SynchronizationContext context)
        {
            m_context = context;
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// When OnCancelCallback is null the previous CancelReadbackCommand is kept; after a
        /// StopProcess that is null, so no cancel action is offered.
        /// </summary>
        [MediatorMessageSink(MessageKeys.StartProcess)]
        public void StartProcess(Action OnCancelCallback)
        {
            ProgressPercentage = 0;
            // The chained assignment sets IsRunning first and then IsIndeterminate, so the two
            // notifications fire in that order.
            IsIndeterminate = IsRunning = true;
            if (OnCancelCallback != null)
            {
                CancelReadbackCommand = new RelayCommand((p) =>
                {
                    OnCancelCallback();
                }
                );
            }
        }


        /// <summary>
        /// The success flag is not read, so a success finish and a failure finish reset the bar the
        /// same way.
        /// </summary>
        [MediatorMessageSink(MessageKeys.FinishProcess)]
        public void StopProcess(bool success)
        {
            IsIndeterminate = IsRunning = false;
            CancelReadbackCommand = null;
        }
        #endregion Methods

    }
}
