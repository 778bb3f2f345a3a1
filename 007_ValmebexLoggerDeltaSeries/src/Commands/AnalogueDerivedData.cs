/*
 * Wraps the numbered ADD command for one channel with seven fields: a calculation-enabled flag, a
 * depth-to-flow type, a messaging flag, a sensor index, an SMS message type, a channel description
 * and units. Each property returns the field object at a fixed index, so the constructor's Add
 * order must match those indices. Unlike the ACC configuration, no handler adjusts the units when
 * the description changes.
 */
using System.ComponentModel;
using Valmebex.Logger.DeltaSeries.Fields;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AnalogueDerivedData : NumberedCommand, INotifyPropertyChanged
    {
        public FieldFlag DerivedDataCalculationEnabled
        {
            get { return (FieldFlag)Fields[0]; }
        }
        public FieldDepthToFlowEnumeration DerivedDataType
        {
            get { return (FieldDepthToFlowEnumeration)Fields[1]; }
        }
        public FieldFlag MessageEnabled
        {
            get { return (FieldFlag)Fields[2]; }
        }
        public FieldUInt8 SensorIndex
        {
            get { return (FieldUInt8)Fields[3]; }
        }
        public FieldSMSMessageType SMSMessageType
        {
            get { return (FieldSMSMessageType)Fields[4]; }
        }

        public FieldLoggingFunctionEnum ChannnelDescription
        {
            get { return (FieldLoggingFunctionEnum)Fields[5]; }
        }

        public FieldUnits UnitsEnum
        {
            get { return (FieldUnits)Fields[6]; }
        }

        public AnalogueDerivedData(int channelnumber)
            : base("ADD", channelnumber)
        {
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldDepthToFlowEnumeration());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldUInt8());
            Fields.Add(new FieldSMSMessageType());
            Fields.Add(new FieldLoggingFunctionEnum());
            Fields.Add(new FieldUnits());
        }

        /// <summary>
        /// Both overrides only delegate to NumberedCommand.
        /// </summary>
        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            return base.OnParse(strCommand, out error);
        }

        override public string ToString()
        {
            return base.ToString();
        }


    }
}
