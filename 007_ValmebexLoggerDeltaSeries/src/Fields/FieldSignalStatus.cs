/*
 * Holds a SignalStatus whose numeric value is a character code. It is written as that one
 * character and parsed from the first character of the text. Empty or null input throws inside the
 * try and returns false.
 */
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldSignalStatus : Field<SignalStatus>
	{
		public FieldSignalStatus()
		{
            Value = SignalStatus.Finished;
            AcceptChanges(); 
		}

		protected override string OnToString()
		{
            return ((char)Value).ToString();
		}

		protected override bool OnParse(string strField)
		{
            bool ret = true;
            try
            {
                Value = (SignalStatus)strField[0];
               
            }
            catch
            {
                ret = false; 
            }
            return ret; 
		}

        
	}
}
