/*
 * Holds the read-only ISV reply of eleven fields: four float and units pairs, then three floats
 * exposed as LoggerBatteryVolts, ExternalBatteryVolts and SignalStrength. Each successful parse
 * rebuilds SerialValues with one entry per pair whose value text is not empty and raises
 * PropertyChanged for SerialValues. It also sets HasReceivedData, which starts false and is never
 * cleared by a failed parse.
 */
using Valmebex.Logger.DeltaSeries.Commands.Enums;
using Valmebex.Logger.DeltaSeries.Events;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Logger.DeltaSeries.Structures;
using DalleRex.CommonData;
using System;
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class ImmediateSerialValues : DeltaCommand, System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructors

        public ImmediateSerialValues( string strSendPrefix, string strReceivePrefix )
            : base("ISV", strSendPrefix, strReceivePrefix )
        {
            HasReceivedData = false;
            IsReadOnly = true;
            // Pairs sit at indices 0 and 1, 2 and 3, 4 and 5, 6 and 7; SortSerialValues reads the
            // float at 2i and the units at 2i+1 for channel i+1.
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add( new FieldUnits() );
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add( new FieldUnits() );
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add( new FieldUnits() );
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add( new FieldUnits() );
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add( new FieldFloat(0.0f) );
            Fields.Add(new FieldFloat(0.0f));
        }

        #endregion

        #region Private Members
        /// <summary>
        /// The list is refilled in place on each parse; SerialValues hands out a new array of its
        /// entries on every call.
        /// </summary>
        public List<SerialChannelValue> m_SerialValues = new List<SerialChannelValue>();

        /// <summary>
        /// True for any non-empty string; it throws on null, which split entries never are.
        /// </summary>
        private bool CheckIfNotNull( string input )
        {
            return input.Length > 0;
        }

        protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            // Every NAN text is removed before the base parse, so the base parse sees an empty
            // entry in its place.
            var strippedCommand = strCommand.Replace( "NAN", "" );
            if( base.OnParse( strippedCommand, out error ) )
            {
                string[] split = RemovePrefix( strCommand ).Split( ',' );
                SortSerialValues( split );
                NotifyPropertyChanged( "SerialValues" );
                return HasReceivedData = true;
            }
            return false;
        }

        private void SortSerialValues( string[] split )
        {
            m_SerialValues.Clear();
            // Needs at least seven split entries, since indices up to 6 are read, or an
            // IndexOutOfRangeException escapes. For 1.5,C,,,2.0,V,, the list gets channels 1 and 3
            // only, because entries 2 and 6 are empty.
            for( int i = 0; i < 4; i++ )
            {
                var fieldIndex = i * 2;
                bool valid = CheckIfNotNull(split[fieldIndex]);
                if (valid)
                {
                    var channelindex = i + 1;
                    var valueChange = new SerialChannelValue();
                    m_SerialValues.Add( valueChange );
                    valueChange.ChannelIndex = channelindex;
                    valueChange.ValueExists = valid;
                    valueChange.Value = ((Fields[fieldIndex] as FieldFloat).Value);
                    valueChange.Units = (Fields[fieldIndex + 1] as FieldUnits).Value;
                }
            }
        }

        #endregion

        #region Public Methods

        public void NotifyPropertyChanged( string propertyName )
        {
            if( PropertyChanged != null )
                PropertyChanged( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Properties


        public SerialChannelValue[] SerialValues
        {
            get { return m_SerialValues.ToArray(); }
        }

        public FieldFloat LoggerBatteryVolts
        {
            get { return (FieldFloat)Fields[8]; }
        }

        public FieldFloat ExternalBatteryVolts
        {
            get { return (FieldFloat)Fields[9]; }
        }

        public FieldFloat SignalStrength
        {
            get { return (FieldFloat)Fields[10]; }
        }

        public bool HasReceivedData { get; set; }

        #endregion
    }
}
