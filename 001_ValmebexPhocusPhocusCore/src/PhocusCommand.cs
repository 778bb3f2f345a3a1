using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Commands.Fields;
using Valmebex.Phocus.PhocusCore.Fields;

namespace Valmebex.Phocus.PhocusCore
{
    /// <summary>
    /// A command to the comms module or, through it, to the targeted logger. The send prefix "/"
    /// addresses the module itself; an empty prefix relays the command to the targeted logger.
    /// The command text is the prefix, the command name, '=' and the fields' own texts in order,
    /// separated by commas. A query sends the name followed by '?' and no fields. Each reply's
    /// "KEY: value" lines are handed to <see cref="OnParse"/>.
    /// </summary>
    public abstract class PhocusCommand
    {
        #region Enums

        /// <summary>
        /// How the fields are written. Normal writes the values by position; Extended writes each
        /// value behind its position and ':', so a module that knows fewer fields skips the rest.
        /// </summary>
        public enum CommandFormat
        {
            Normal,
            Extended
        }

        #endregion

        #region Members

        private readonly string m_Command;
        private readonly string m_SendPrefix;
        private readonly string m_ReceivePrefix;
        private readonly FieldCollection m_Fields = new FieldCollection();

        #endregion

        #region Properties

        /// <summary>
        /// The fields, in the order they are written.
        /// </summary>
        public FieldCollection Fields
        {
            get { return m_Fields; }
        }

        /// <summary>
        /// Bytes sent when the device asks for data with a '~' line; null for none.
        /// </summary>
        public virtual byte[] Payload
        {
            get { return null; }
        }

        /// <summary>
        /// Every line of the last reply, for logging.
        /// </summary>
        public string Report { get; private set; }

        #endregion

        #region Constructors

        protected PhocusCommand(string command, string sendPrefix, string receivePrefix)
        {
            m_Command = command;
            m_SendPrefix = sendPrefix ?? "";
            m_ReceivePrefix = receivePrefix ?? "";
        }

        #endregion

        #region Methods

        /// <summary>
        /// The text that sets the command's fields.
        /// </summary>
        public string ToString(CommandFormat format)
        {
            string text = m_SendPrefix + m_Command;
            if (m_Fields.Count == 0)
            {
                return text;
            }
            IEnumerable<string> values = m_Fields.Select((field, index) =>
                format == CommandFormat.Extended ? index + ":" + field.ToString() : field.ToString());
            return text + "=" + string.Join(",", values);
        }

        public override string ToString()
        {
            return ToString(CommandFormat.Normal);
        }

        /// <summary>
        /// The text that asks for the command's current values.
        /// </summary>
        public string ToQueryString()
        {
            return m_SendPrefix + m_Command + "?";
        }

        /// <summary>
        /// Takes a reply's lines and its key/value pairs. Keys carrying the receive prefix lose it.
        /// </summary>
        public bool Parse(IEnumerable<string> lines, Dictionary<string, string> resultData)
        {
            Report = string.Join(Environment.NewLine, lines ?? Enumerable.Empty<string>());
            Dictionary<string, string> data = resultData;
            if (resultData != null && m_ReceivePrefix.Length > 0)
            {
                data = resultData.ToDictionary(
                    pair => pair.Key.StartsWith(m_ReceivePrefix) ? pair.Key.Substring(m_ReceivePrefix.Length) : pair.Key,
                    pair => pair.Value);
            }
            return OnParse(data);
        }

        /// <summary>
        /// Reads the reply's values into the command. The base keeps nothing.
        /// </summary>
        protected virtual bool OnParse(Dictionary<string, string> commandResult)
        {
            return commandResult != null;
        }

        /// <summary>
        /// Parses the value under a key into a field; false when the key is missing.
        /// </summary>
        protected static bool ParseField(Dictionary<string, string> commandResult, string key, FieldBase field)
        {
            string value;
            return commandResult != null && commandResult.TryGetValue(key, out value) && field.Parse(value);
        }

        #endregion
    }
}
