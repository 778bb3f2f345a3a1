using System;
using Valmebex.Logger.DeltaSeries.Fields;
using System.ComponentModel;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Base for all command implementations including DeltaCommands as well as Uploader commands.
    /// </summary>
    public abstract class BaseCommand : INotifyPropertyChanged
    {
        /// <summary>
        /// A per-instance lock, so two threads cannot parse into the same command's fields at once.
        /// </summary>
        private object parseLock = new object();
        /// <summary>
        /// The event raised when a command is parsed
        /// </summary>
        public event EventHandler<CommandParsedEventArgs> Parsed;
        /// <summary>
        /// Event raised when a command object has been modified
        /// </summary>
        public event EventHandler HasChangesChanged;

        private FieldCollection m_Fields = new FieldCollection();
        /// <summary>
        /// Gets a collection of all the fields within this command.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public FieldCollection Fields
        {
            get { return m_Fields; }
            set { m_Fields = value; }
        }

        private bool m_IsParsing = false;
        protected bool IsParsing 
        { 
            get { return m_IsParsing; }
            private set { m_IsParsing = value; NotifyPropertyChanged("IsParsing"); }
        }

        /// <summary>
        /// Subscribing here, before derived constructors call Fields.Add, is what wires every
        /// field's ValueChanged to HasChangesChanged.
        /// </summary>
        public BaseCommand()
        {
            Fields.FieldAdded += new EventHandler<FieldsChangedEventArgs>(m_Fields_FieldAdded);
            Fields.FieldRemoved += new EventHandler<FieldsChangedEventArgs>(m_Fields_FieldRemoved);
        }
        /// <summary>
        /// Attempts to parse the command into a new instance of the same type, returns true if parsed successfully, false otherwise.
        /// In cases where the command is not parsed correctly, the reason why is stored within out parameter error.
        /// The fields of this command are left unchanged.
        /// </summary>
        /// <param name="strCommand">The command how should it be parsed</param>
        /// <param name="error">Out parameter, within which the actual reason for an unsuccessful parses will be placed</param>
        /// <returns>Returns true if parsed correctly, false otherwise.</returns>
        public bool TryParse(string strCommand, out CommandFormatErrorReport error)
        {
            // The concrete type needs a public parameterless constructor, or CreateInstance
            // throws. The copy carries only what that constructor sets, so a numbered command is
            // checked against its default number. Parsing goes into the copy, leaving this
            // command's fields as they were.
            DeltaCommand tempCommand = (DeltaCommand)Activator.CreateInstance(this.GetType());
            error = new ValidCommandReport();
            return tempCommand.Parse(strCommand, out error, true);
        }

        public bool Parse(string strCommand)
        {
            // By default, a successful parse becomes the new baseline.
            return Parse(strCommand, true);
        }

        /// <summary>
        /// With acceptChanges false, the parsed values stay pending, so HasChanges can report them.
        /// </summary>
        public bool Parse(string strCommand, bool acceptChanges)
        {
            DeltaSeries.Commands.CommandFormatErrorReport error;
            return Parse(strCommand, out error, acceptChanges);
        }
        
        public bool Parse(string strCommand, out CommandFormatErrorReport error)
        {
            return Parse(strCommand, out error, true);
        }
        
        private bool Parse(string strCommand, out CommandFormatErrorReport error, bool acceptChanges)
        {
            // Parsed handlers run while this lock is held. A handler that waits on another thread
            // parsing this same command will deadlock.
            lock (parseLock)
            {
                IsParsing = true;
                bool parsed = OnParse(strCommand, out error);
                if (!parsed)
                {
                    // On failure, every field is rolled back, including any that OnParse had
                    // already set.
                    RejectChanges();
                }
                else
                {
                    if (acceptChanges)
                        AcceptChanges();

                    // Raised only on success, after any changes have been accepted.
                    if (Parsed != null)
                        Parsed(this, new CommandParsedEventArgs());
                }
                IsParsing = false;
                return parsed;
            }
        }

        /// <summary>
        /// Copies all the field values from the source command's fields to this command's fields. Both of the commands
        /// must be of the comand type for the copy to take place.
        /// </summary>
        /// <param name="sourceCommand">The command to <b>copy from</b></param>
        public void CopyFrom(BaseCommand sourceCommand)
        {
            // The loop walks this command's field count, so the source needs at least as many
            // fields. Positions whose field types differ are skipped. Values travel as text
            // through ToString(false) and Parse.
            for (int index = 0; index < this.Fields.Count; index++)
            {
                if (this.Fields[index].GetType() == sourceCommand.Fields[index].GetType())
                {
                    this.Fields[index].Parse(sourceCommand.Fields[index].ToString(false));
                }
            }
        }
        
        /// <summary>
        /// Sets the command to accept changes
        /// </summary>
        public void AcceptChanges()
        {
            foreach (FieldBase field in Fields)
            {
                field.AcceptChanges();
            }
        }
        
        /// <summary>
        /// Rejects any changes to this command
        /// </summary>
        public void RejectChanges()
        {
            Fields.ForEach(delegate(FieldBase field)
            {
                field.RejectChanges();
            });
        }

        /// <summary>
        /// Invoked to fire the HasChangesEvent
        /// </summary>
        protected void FireHasChangesEvent()
        {
            if (HasChangesChanged != null)
                HasChangesChanged(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// event handler for field's ValueChanged event. This simply invokes the more general event handler for HasChanged events
        /// as any change of a field value would cause the Has Changes event to be raised anyway.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Field_ValueChanged(object sender, ValueChangedEventsArgs<object> e)
        {
            FireHasChangesEvent();
        }

        /// <summary>
        /// Event handler to unsubscribe from the field's value change event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Fields_FieldRemoved(object sender, FieldsChangedEventArgs e)
        {
            // Keeps subscriptions matched to membership, so a removed field no longer raises
            // HasChangesChanged.
            e.OldField.ValueChanged -= Field_ValueChanged;
        }
        
        /// <summary>
        /// event handler to subscribe to the field's value change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Fields_FieldAdded(object sender, FieldsChangedEventArgs e)
        {
            e.NewField.ValueChanged += Field_ValueChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A virtual counterpart of NotifyPropertyChanged that subclasses can override;
        /// DeltaCommand raises its notifications through this one.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs e =
                    new PropertyChangedEventArgs(propertyName);

                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Invoked by the base Parse method. Actually carries out the parsing of the received command.
        /// </summary>
        /// <param name="strCommand">String to parse</param>
        /// <param name="error">Out parameter, place any errors that result from parsing the string within this variable. </param>
        /// <returns>True if command was successfully parsed, false otherwise</returns>
        protected abstract bool OnParse(string strCommand, out CommandFormatErrorReport error);
    }
}
