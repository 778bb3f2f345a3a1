using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.Additions;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A base class for all Delta commands. Provides default send and receive prefixes, as well as useful methods for splitting up the data fields into seperate field instances. Inherits from BaseCommand.
    /// </summary>
    public abstract class DeltaCommand : BaseCommand
    {
        /// <summary>
        /// Constant defining the default send prefix
        /// </summary>
        public const string DEFAULT_SEND_PREFIX = "#";
        /// <summary>
        /// Constant defining the default receive prefix
        /// </summary>
        public const string DEFAULT_RECEIVE_PREFIX = "d";

        /// <summary>
        /// Constant defining the char that should be used when seperating the data fields.
        /// </summary>
        public const char FieldDelimeter = ',';
        /// <summary>
        /// Constant defining the string that should be used when seperating command and fields
        /// </summary>
        public const string CommandDelimeter = "=";

        private bool m_IsReadOnly = false;

        private Regex m_SplitRegex = null;

        private bool m_IsVolatile = true;

        /// <summary>
        /// Gets whatever this command has the properties .IsVolatile = true assigned to it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsVolatile
        {
            get { return m_IsVolatile; }
            set
            {
                // Only this property raises PropertyChanged; the auto-properties below raise
                // nothing.
                m_IsVolatile = value;
                OnPropertyChanged("IsVolatile");
            }
        }
        /// <summary>
        /// Gets or sets the Prefix used when sending this command.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SendPrefix { get; set; }
        /// <summary>
        /// Gets or sets the Prefix used when receiving a command of this type.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ReceivePrefix { get; set; }
        /// <summary>
        /// Gets or sets the command prefix of this command.
        /// </summary>
        public string CommandPrefix { get; set; }
        /// <summary>
        /// Gets whether or not any fields within this command have been changed.
        /// </summary>
        public bool HasChanges { get { return HasChanged(); } }
        /// <summary>
        /// Gets whether or not the command has any fields with a priority other than <see cref="Fields.FieldPriority.Normal"/>.
        /// </summary>
        public bool AlwaysSend { get { return HasAlwaysSend(); } }
        /// <summary>
        /// Gets or sets whether or not this command is read only. Defined by the R>= 2.7 flag in the command meta.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            set { m_IsReadOnly = value; }
        }

        /// <summary>
        /// Initializes the command.
        /// </summary>
        /// <param name="strCommandPrefix">Command prefix, e.g. CTRL, STAT, PWR</param>
        /// <param name="strSendPrefix">Optional send prefix. If null, uses default prefix.</param>
        /// <param name="strReceivePrefix">Optional receive prefix. If null, uses default prefix.</param>
        public DeltaCommand(string strCommandPrefix, string strSendPrefix = DEFAULT_SEND_PREFIX, string strReceivePrefix = DEFAULT_RECEIVE_PREFIX)
            : base()
        {
            // Splits on commas not preceded by $, so a$,b,c gives "a$,b" and "c". The "$$" inside
            // the brackets is one character listed twice, not a format placeholder.
            m_SplitRegex = new Regex(string.Format("(?<![{0}]){1}", "$$", FieldDelimeter));

            CommandPrefix = strCommandPrefix;
            SendPrefix = strSendPrefix;
            ReceivePrefix = strReceivePrefix;
        }

        /// <summary>
        /// Converts this command to the string representation intended to be sent to the device.
        /// </summary>
        /// <returns>Command string intended for sending to the device. Example CTRL=1,2,,1</returns>
        public override string ToString()
        {
            // The default is the full command with every field, e.g. #CTRL0=1,2,,1.
            return ToString(CommandFormat.ForceAll);
        }

        /// <summary>
        /// Converts this command to its string representation
        /// </summary>
        /// <param name="format">
        /// The format to which the command should be generated. It can produce the full command
        /// (from the send prefix to the closing field), or it can produce a query string, one that
        /// contains the send prefix, the command prefix, and not the data fields.
        /// </param>
        /// <returns>The string representation of this command</returns>
        public virtual string ToString(CommandFormat format)
        {
            // The "=" and the data are appended only if at least one field contributed text.
            StringBuilder finalString = new StringBuilder(SendPrefix + GetPrefix(format));
            StringBuilder dataFields = new StringBuilder();
            bool dataFieldsAreNecessary = false;
            foreach (FieldBase field in Fields)
            {
                // The delimiter goes in before every field after the first, even one skipped
                // below, so later values keep their positions: skipping the middle of three fields
                // gives 1,,3.
                if (Fields.IndexOf(field) != 0)
                    dataFields.Append(DeltaCommand.FieldDelimeter);

                // ForceAll ignores both field priority and the read-only state.
                if (format == CommandFormat.ForceAll)
                {
                    dataFields.Append(field.ToString());
                    dataFieldsAreNecessary = true;
                    continue;
                }
                // A read-only command contributes no fields outside ForceAll, so it always goes
                // out as a bare query such as #CTRL0.
                if (!IsReadOnly)
                {
                    switch (field.Priority)
                    {
                        // OnlyWhenChanged fields use ToString(true) even in full format and are
                        // left out of queries.
                        case FieldPriority.OnlyWhenChanged:
                            if (format != CommandFormat.Query)
                            {
                                dataFields.Append(field.ToString(true));
                                dataFieldsAreNecessary = true;
                            }
                            break;
                        // Always fields are the only ones that also appear in a query.
                        case FieldPriority.Always:
                            dataFields.Append(field.ToString());
                            dataFieldsAreNecessary = true;
                            break;
                        case FieldPriority.AlwaysNeverQuery:
                            if (format != CommandFormat.Query)
                            {
                                dataFields.Append(field.ToString());
                                dataFieldsAreNecessary = true;
                            }
                            break;
                        // ReadOnly fields never contribute text, although their delimiter has
                        // already been written.
                        case FieldPriority.ReadOnly:
                            continue;
                        // Normal fields pass true to ToString only for ChangesOnly.
                        case FieldPriority.Normal:
                        default:
                            if (format != CommandFormat.Query)
                            {
                                dataFields.Append(field.ToString(format == CommandFormat.ChangesOnly));
                                dataFieldsAreNecessary = true;
                            }
                            break;
                    }
                }
                else
                {
                    continue;
                }
            }

            // If only delimiters were written, they are dropped along with the "=".
            if (dataFieldsAreNecessary)
            {
                finalString.Append(CommandDelimeter);
                return finalString + dataFields.ToString();
            }

            return finalString.ToString();
        }

        /// <summary>
        /// Verifies a command response by checking to make sure that the command we have starts with either the
        /// send prefix or receive prefix followed by the command prefix.
        /// </summary>
        /// <param name="a_Data">Data to verify</param>
        /// <returns>true if the command begins with the proper prefix</returns>
        public virtual bool VerifyResponse(string a_Data)
        {
            return StartsWith(a_Data);
        }

        /// <summary>
        /// Gets the prefix based on what format we want to generate.
        /// </summary>
        /// <param name="format">The format we want to generate.</param>
        /// <returns>The correct prefix</returns>
        protected virtual string GetPrefix(CommandFormat format)
        {
            return CommandPrefix;
        }

        /// <summary>
        /// Invoked by the base class Parse to actually parse out the data fields.
        /// </summary>
        /// <param name="strCommand">Command string received from device. For example d=CTRL,1,2,,1</param>
        /// <returns><c>true</c> if the string could be parsed
        /// to this command, <c>false</c> otherwise</returns>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            // The untouched input is kept for the error reports.
            var rawCommand = strCommand;
            bool parsed = true;
            error = new ValidCommandReport();
            // The prefix match ignores case and accepts either the send or the receive prefix.
            if (StartsWith(rawCommand))
            {
                rawCommand = RemovePrefix(rawCommand);
                string[] splitCommand = SplitFields(rawCommand);
                // Pieces beyond the field count are ignored, and missing pieces leave the
                // remaining fields unchanged.
                for (int index = 0, len = Math.Min(splitCommand.Length, Fields.Count); index < len; index++)
                {
                    var str = splitCommand[index];
                    // An empty piece, as between two adjacent commas, keeps the field's current
                    // value.
                    if (str.Length > 0)
                    {
                        if (!Fields[index].Parse(EscapeSequence.ChangeFakeCommaToEscapedComma(str)))
                        {
                            // The index is the zero-based field position. The loop stops here, so
                            // later fields keep their values.
                            error = new InvalidParameterErrorReport(strCommand, this, index);
                            break;
                        }
                    }
                }
            }
            else
            {
                // With a wrong prefix, no field is touched.
                parsed = false;
                error = new WrongPrefixErrorReport(strCommand, this);
            }
            return parsed;
        }

        /// <summary>
        /// Checks to see if the passed string begins with either the SEND prefix or the RECEIVE prefix.
        /// </summary>
        /// <param name="strCommand">The command string to check</param>
        /// <returns><c>true</c> if the command begins with the appropriate prefix, <c>false</c> otherwise</returns>
        protected bool StartsWith(string strCommand)
        {
            // Only the start of the text is tested, so CTRL1 also matches input beginning dCTRL10.
            return strCommand.StartsWith(SendPrefix + CommandPrefix, StringComparison.InvariantCultureIgnoreCase) ||
                strCommand.StartsWith(ReceivePrefix + CommandPrefix, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Splits a string into its constituent fields.
        /// </summary>
        /// <param name="strCommand">The string to split</param>
        /// <returns>An array of individual string fields</returns>
        protected string[] SplitFields(string strCommand)
        {
            return m_SplitRegex.Split(strCommand);
        }

        /// <summary>
        /// Removes a prefix from a command string.
        /// </summary>
        /// <param name="strCommand">The command string to remove the prefix from</param>
        /// <returns>The string with the prefix removed</returns>
        protected string RemovePrefix(string strCommand)
        {
            // The send prefix is checked first, and only one of the two prefixes is removed.
            if (strCommand.StartsWith(SendPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                strCommand = strCommand.Remove(0, SendPrefix.Length);
            }
            else if (strCommand.StartsWith(ReceivePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                strCommand = strCommand.Remove(0, ReceivePrefix.Length);
            }

            // A command without fields has nothing after its prefix, so only the prefix is
            // stripped. Otherwise the prefix must be followed by "=": dCTRL0=1,2 becomes 1,2. If
            // it is not, only the send or receive prefix is removed.
            var suffix = (this.Fields.Count == 0) ? CommandPrefix : CommandPrefix + CommandDelimeter;
            if (strCommand.StartsWith(suffix, StringComparison.InvariantCultureIgnoreCase))
                strCommand = strCommand.Remove(0, suffix.Length);

            return strCommand;
        }

        /// <summary>
        /// Checks to see if any fields within the command have been changed
        /// </summary>
        /// <returns><c>true</c> if any of the fields have been changed, <c>false</c> otherwise</returns>
        protected virtual bool HasChanged()
        {
            // Returns at the first changed field.
            foreach (FieldBase field in Fields)
            {
                if (field.IsChanged)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks to see if any fields within the command are configured to always send, i.e their priority
        /// is not Normal. 
        /// </summary>
        private bool HasAlwaysSend()
        {
            // Any priority other than Normal counts, ReadOnly included.
            var fieldWithPriority = Fields.Find((delegate(FieldBase field)
            {
                if (field.Priority != FieldPriority.Normal)
                    return true;
                else
                    return false;
            }));

            return fieldWithPriority != null;
        }

        /// <summary>
        /// Compares the text before the first "=" with the whole command prefix, ignoring case.
        /// Unlike StartsWith, CTRL10=5 does not match CTRL1. A leading send or receive prefix makes
        /// the comparison fail.
        /// </summary>
        public virtual bool VerifyPrefix(string prefixToCheck)
        {
            var ind = prefixToCheck.IndexOf(CommandDelimeter, 0);
            if (ind >= 0) prefixToCheck = prefixToCheck.Remove(ind);
            return prefixToCheck.ToUpper() == CommandPrefix.ToUpper();
        }
    }
}
