/*
 * Configures an event for one channel under the EC prefix with three fields in order: an event
 * type, a float event value and an active-on-high flag that starts false. All three use
 * AlwaysNeverQuery priority and the command is marked non-volatile. Parsing follows the base
 * channel-index rules with one extra accepted case.
 */
#region Namespace Linkups

using Valmebex.Logger.DeltaSeries.Fields;

#endregion

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class EventConfiguration : ChannelIndexCommand
    {
        public EventConfiguration( ChannelIndex channelIndex )
            : base( "EC", channelIndex )
        {
            Fields.Add( new FieldEventTypeEnum() );
            Fields.Add( new FieldFloat() );
            Fields.Add( new FieldFlag( false ) );
            EventType.Priority = FieldPriority.AlwaysNeverQuery;
            EventValue.Priority = FieldPriority.AlwaysNeverQuery;
            IsActiveOnHigh.Priority = FieldPriority.AlwaysNeverQuery;
            IsVolatile = false;

            foreach( var field in Fields )
            {
                field.ValueChanging += item_ValueChanging;
            }

        }

        void item_ValueChanging( object sender, ValueChangingEventsArgs<object> e )
        {
        }

        #region Public Properties

        public FieldEventTypeEnum EventType
        {
            get { return (FieldEventTypeEnum)Fields[0]; }
        }

        public FieldFloat EventValue
        {
            get { return (FieldFloat)Fields[1]; }
        }

        public FieldFlag IsActiveOnHigh
        {
            get { return (FieldFlag)Fields[2]; }
        }

        #endregion
        
        protected override bool OnParse( string strCommand, out CommandFormatErrorReport error )
        {
            var parsed = base.OnParse( strCommand, out error );
            // When the base reports a parameter-count error with NumberReceived equal to 1, the
            // report becomes a ValidCommandReport and the parse counts as successful; any other
            // report or result passes through unchanged.
            if( error is ParameterCountErrorReport )
            {
                var e = error as ParameterCountErrorReport;
                if( e.NumberReceived == 1 )
                {
                    error = new ValidCommandReport();
                    return true;
                }
            }
            return parsed;
        }   
    }
}
