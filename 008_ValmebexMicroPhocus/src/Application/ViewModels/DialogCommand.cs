/*
 * Pairs a dialog button's command and label with a DialogCommandType; GetOKCommand builds the
 * standard Accept button labelled from resources.
 */
using System;
using System.Windows;
using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class DialogCommand : CommandViewModel
    {
        private DialogCommandType m_CommandType;
        public DialogCommandType CommandType
        {
            get { return m_CommandType; }
            set
            {
                m_CommandType = value;
                OnPropertyChanged(() => CommandType);
            }
        }

        public DialogCommand(DialogCommandType type)
        {
            CommandType = type;
        }

        public static DialogCommand GetOKCommand(Action onExecuteCallback = null)
        {
            var result = new DialogCommand(DialogCommandType.Accept)
            {
                DisplayName = Properties.Resources.sOK
            };

            // Without a callback Command is not assigned here, and DialogViewModel then treats a
            // null command as close only.
            if (onExecuteCallback != null)
            {
                result.Command = new RelayCommand(p => onExecuteCallback());
            }

            return result;
        }

    }

}
