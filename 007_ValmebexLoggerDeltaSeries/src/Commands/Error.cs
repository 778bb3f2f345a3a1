/*
 * Represents an ERROR reply whose three fields, in order, are an error code, a string and a 16-bit
 * integer, each read through a property that casts Fields by position. Parsing reuses the base
 * command and then replaces a null ErrorPrefix with an empty string.
 */
#region Namespace Linkups

using Valmebex.Logger.DeltaSeries.Fields;

#endregion

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class Error : DeltaCommand
    {
        #region Constructors

        public Error(string strSendPrefix, string strReceivePrefix)
            : base("ERROR", strSendPrefix, strReceivePrefix)
        {
            Fields.Add(new FieldErrorCode());
            Fields.Add(new FieldString());
            Fields.Add(new FieldInt16());
        }

        public string AssociatedCommand
        {
            get { return m_AssociatedCommand; }
            internal set { m_AssociatedCommand = value; }
        }

        private string m_AssociatedCommand = "";

        #endregion

        #region Public Properties

        public FieldErrorCode ErrorType
        {
            get { return (FieldErrorCode)Fields[0]; }
        }

        public FieldString ErrorPrefix
        {
            get { return (FieldString)Fields[1]; }
        }

        public FieldInt16 CharacterNumber
        {
            get { return (FieldInt16)Fields[2]; }
        }

        #endregion

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            var validStringParse = base.OnParse(strCommand, out error);

            // This runs before the result is checked, so ErrorPrefix is non-null after both
            // successful and failed parses.
            if( ErrorPrefix.Value == null ) 
                ErrorPrefix.Value = "";

            if( validStringParse )
                return true;

            return false;
        }

    }
}
