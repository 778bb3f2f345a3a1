/*
 * Models a dialog made of buttons and posts it through the Mediator for a view to show. The main
 * constructor rewraps each button's command so executing it first calls Close and then runs the
 * original command, if any; the other constructors route a single button or a default OK button
 * into it. ShowDialog picks the constructor, sets header and content, posts a ShowDialog message
 * and returns the model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public class DialogViewModel : ViewModel
    {
        private IEnumerable<DialogCommand> m_Commands;
        public IEnumerable<DialogCommand> Commands
        {
            get { return m_Commands; }
            private set
            {
                m_Commands = value;
                OnPropertyChanged(() => Commands);
            }
        }

        private object m_Content;
        public object Content
        {
            get { return m_Content; }
            set
            {
                m_Content = value;
                OnPropertyChanged(() => Content);
            }
        }

        public DialogViewModel(IEnumerable<DialogCommand> commands)
        {
            // Materialised once so the loop and the stored Commands hold the same DialogCommand
            // objects; a lazy sequence could yield fresh objects later and lose the rewrapping.
            commands = commands.ToArray();
            foreach (var command in commands)
            {
                // Captured before reassignment, otherwise the wrapper would reference itself and
                // recurse.
                var copiedCommand = command.Command;
                command.Command = new RelayCommand(p =>
                {
                    // The dialog closes before the original command runs, so a callback that opens
                    // another dialog does so after this one has gone.
                    Close();

                    if (copiedCommand != null)
                    {
                        copiedCommand.Execute(null);
                    }
                });
            }
            Commands = commands.ToArray();
        }

        public DialogViewModel(DialogCommand commands) : this(new DialogCommand[]{commands})
        {
            
        }

        public DialogViewModel() : this(DialogCommand.GetOKCommand())
        {
            
        }

        public static DialogViewModel ShowDialog(string header, object content, IEnumerable<DialogCommand> commands = null)
        {
            DialogViewModel dvm = null;
            if (commands == null)
            {
                dvm = new DialogViewModel();
            }
            else
            {
                dvm = new DialogViewModel(commands);
            }

            dvm.DisplayName = header;
            dvm.Content = content;

            // Only posts the message; showing the dialog relies on whatever subscribes to
            // MessageKeys.ShowDialog.
            Mediator.PostMessage(MessageKeys.ShowDialog, new ShowDialogEventArgs { Dialog = dvm });

            return dvm;
        }
       
    }
}
