/*
 * Treats a string of per-channel analogue descriptors as one field. Each character of the incoming
 * text is parsed into its own FieldAnalogChannelDescriptor, and the output is the descriptors'
 * text joined without separators. Change detection and accepting changes are both delegated to the
 * child descriptors.
 */
using System.Collections.Generic;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldAnalogChanDescCollection : Field<List<FieldAnalogChannelDescriptor>>
    {
        private List<FieldAnalogChannelDescriptor> m_analogueTypes = new List<FieldAnalogChannelDescriptor>();

        public List<FieldAnalogChannelDescriptor> Channels
        {
            get
            {
                return m_analogueTypes;
            }
        }

        /// <summary>
        /// Returns the joined text rather than a list, hiding the base Value.
        /// </summary>
        public string Value
        {
            get
            {
                return OnToString();
            }
        }
        
        protected override bool OnHasChanges()
        {
            bool blnChanged = false;
            m_analogueTypes.ForEach(field =>
            {
                if (field.IsChanged)
                    blnChanged = true;
            }
            );
            return blnChanged;
        }

        protected override string OnToString()
        {
            string strField = string.Empty;
            m_analogueTypes.ForEach(field =>
            {
                strField += field.ToString(false);
            }
            );
            return strField;
        }

        protected override bool OnParse(string strField)
        {
            // Parsing replaces the whole list, and an empty string leaves zero channels. The
            // method returns true whatever each descriptor's own parse reports.
            m_analogueTypes.Clear();
            for (int i = 0; i < strField.Length; i++)
            {
                FieldAnalogChannelDescriptor field = new FieldAnalogChannelDescriptor();
                field.Parse(strField.Substring(i, 1));
                m_analogueTypes.Add(field);
            }
            return true;
        }

        protected override void OnAcceptChanges()
        {
            m_analogueTypes.ForEach(desc => { desc.AcceptChanges(); });
        }

        public FieldAnalogChanDescCollection()
            : base()
        {
        }
    }
}
