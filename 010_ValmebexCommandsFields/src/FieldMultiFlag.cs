using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// Array of tri-state flags sent as one digit per flag, for example true,false,null becomes
    /// "102".
    /// </summary>
    public class FieldMultiFlag : Field<bool?[]>
    {
        #region Private Fields

        private List<FieldFlag> flags;

        #endregion

        #region Public Properties

        /// <summary>
        /// The list of <see cref="FieldFlag" />s
        /// </summary>
        public List<FieldFlag> Flags
        {
            get { return flags; }
        }

        /// <summary>
        /// Value of the field
        /// </summary>
        public new bool?[] Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // fieldsUpdating suppresses the per-flag handler while the flags are set in bulk,
                // so the base value is rebuilt and notified once.
                lock (fieldLock)
                {
                    fieldsUpdating = true;
                    for (int intFlag = 0; intFlag < flags.Count; intFlag++)
                    {
                        // Extra array entries are ignored; missing entries and null entries leave
                        // their flags unchanged, so null can never be set here.
                        if (intFlag < value.Length)
                        {
                            if (value[intFlag].HasValue)
                                flags[intFlag].Value = value[intFlag].Value;
                        }
                        else
                        {
                            break;
                        }
                    }
                    fieldsUpdating = false;
                    base.Value = ToBoolArray();
                    NotifyPropertyChanged("Value");
                }
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Constructs a <see cref="FieldMultiFlag" />
        /// </summary>
        /// <param name="FlagCount">Number of FieldFlags to create</param>
        public FieldMultiFlag(int FlagCount)
        {
            flags = new List<FieldFlag>();

            //Create as many as we need;
            for (int intIndex = 0; intIndex < FlagCount; intIndex++)
            {
                FieldFlag objFlag = new FieldFlag();
                objFlag.ValueChanged += new Field<bool?>.ValueChangedDelegate(flag_ValueChanged);
                flags.Add(objFlag);
            }

            //Set the value
            base.Value = ToBoolArray();
            // This captures the initial flag states as the original values.
            AcceptChanges();
        }

        #endregion

        #region Private Methods

        //Build the bool array from the flags
        private bool?[] ToBoolArray()
        {
            List<bool?> result = new List<bool?>();
            foreach (FieldFlag flag in flags)
            {
                result.Add(flag.Value);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Change tracking comes from the child flags, not from comparing the arrays.
        /// </summary>
        protected override bool OnHasChanges()
        {
            foreach (FieldFlag flag in flags)
            {
                if (flag.IsChanged) return true;
            }
            return false;
        }

        protected override string OnToString()
        {
            string strFlags = string.Empty;
            flags.ForEach(delegate(FieldFlag flag)
            {
                strFlags += flag.ToString(false);
            });
            return strFlags;
        }

        protected override bool OnParse(string strField)
        {
            // Each character goes to the flag at the same position; text longer than the flag
            // count fails, and shorter text leaves the remaining flags unchanged.
            for (int intIndex = 0; intIndex < strField.Length; intIndex++)
            {
                // An earlier flag may already have been updated when a later character fails.
                if (intIndex >= flags.Count || !flags[intIndex].Parse(strField.Substring(intIndex, 1))) return false;
            }

            //Copy new flags to the value array
            base.Value = ToBoolArray();

            //Succeeded so far
            return true;
        }

        protected override void OnAcceptChanges()
        {
            flags.ForEach(delegate(FieldFlag flag)
             {
                 flag.AcceptChanges();
             });
        }

        protected override void OnRejectChanges()
        {
            flags.ForEach(delegate(FieldFlag flag)
            {
                 flag.RejectChanges();
             });
        }

        #endregion

        #region Public Indexors

        public FieldFlag this[int i]
        {
            get { return flags[i]; }
        }

        #endregion

        #region Private Events

        /// <summary>
        /// A single flag edited directly rebuilds the array value and notifies listeners.
        /// </summary>
        private void flag_ValueChanged(object sender, ValueChangedEventsArgs<bool?> e)
        {
            if (!fieldsUpdating)
            {
                //Copy new flags to the value array
                base.Value = ToBoolArray();
                //And notify that the Value has changed;
                NotifyPropertyChanged("Value");
            }
        }

        #endregion

        #region Threading stuff

        /// <summary>
        /// Whether the fields in this class are updating it's value
        /// </summary>
        private bool fieldsUpdating = false;

        /// <summary>
        /// Used to prevent problems with locking
        /// </summary>
        private object fieldLock = new object();

        #endregion
    }
}
