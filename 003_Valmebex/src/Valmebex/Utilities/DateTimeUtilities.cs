using System;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Helper class to manipulate and round date time values
	/// </summary>
	public class DateTimeUtilities
	{
		/// <summary>
		/// Round the datetime value down to the nearest interval
		/// </summary>
		/// <param name="dtValue">DateTime value</param>
		/// <param name="tsInterval">Rounding interval</param>
		/// <returns>Rounded value</returns>
		public static DateTime RoundDateTimeDown(DateTime dtValue, TimeSpan tsInterval)
		{	
			// Milliseconds are dropped first, so every branch below starts from whole seconds.
			DateTime dtReturn = dtValue.AddTicks(- (dtValue.Ticks % TimeSpan.TicksPerSecond));


			//if yearly
			if (tsInterval.Days >= 365) 
			{
				// Steps back to January 1 of the same year; for example, 5 March (DayOfYear 64)
				// goes back 63 days.
				dtReturn -= new TimeSpan(dtReturn.DayOfYear - 1, 0, 0, 0, 0);
				dtReturn -= dtReturn.TimeOfDay;	//reset to 12am
			}

				//if monthly...
			else if (tsInterval.Days >= (28)) 
			{
				dtReturn -= new TimeSpan(dtReturn.Day - 1, 0, 0, 0, 0);
				dtReturn -= dtReturn.TimeOfDay;	//reset to 12am
			}

				//if weekly, set to start of the week
			else if (tsInterval.Days >= 7) 
			{ 
				// Steps back one day at a time until Monday; Sunday goes back six days
				// to the Monday that starts its week.
				while (dtReturn.DayOfWeek != DayOfWeek.Monday)
				{
					dtReturn -= new TimeSpan(1, 0, 0, 0, 0);
				}

				dtReturn -= dtReturn.TimeOfDay;	//reset to 12am
			}

				//if daily then use the time to round
			else if (tsInterval.Days > 0)
			{
				// Built from dtValue, so all ticks below the day are discarded, not just
				// milliseconds.
				dtReturn = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, 0, 0, 0, 0);	//strip off time portion
			}
			else	//less then a day, use the seconds to round
			{
				// Example: for a 15 minute interval (900 s), 10:07:20 is 36440 s, and 36440 % 900
				// = 440, which gives 10:00:00. The interval must be at least one second, because
				// integer modulo by zero throws.
				dtReturn = dtReturn.AddSeconds(- ((int)Math.Round(dtReturn.TimeOfDay.TotalSeconds) % (int)tsInterval.TotalSeconds));
			}
			
			return dtReturn;
		}
		
		/// <summary>
		/// The Unix epoch; no time zone conversion is applied on either side.
		/// </summary>
		private static DateTime C_BASE_DATE = new DateTime(1970, 1, 1, 0, 0, 0);
		/// <summary>
		/// Gets the DateTime from time_t elements defined in libtiffdotnet.dll and other dll's.
		/// </summary>
		/// <param name="time_t">A number of seconds that have passed since midnight, January 1, 1970.</param>
		/// <returns>A DateTime object.</returns>
		public static DateTime GetDateTimeFromTimeT(uint time_t)
		{
			// For example, 86400 gives 2 January 1970 00:00:00.
			return C_BASE_DATE.AddSeconds(time_t);
		}
		/// <summary>
		/// Gets the DateTime from time_t elements. Considers where or a DLL function was successful.
		/// </summary>
		/// <param name="time_t">A number of seconds that have passed since midnight, January 1, 1970.</param>
		/// <param name="iDLLFunctionResult">The returned value of the DLL function that returns time_t.</param>
		/// <returns>A DateTime object. A MinValue DateTime if the DLL function failed.</returns>
		public static DateTime GetDateTimeFromTimeT(uint time_t, int iDLLFunctionResult)
		{
			DateTime dt;

			// A zero result from the DLL call means success; any other value yields tick 0.
			if (iDLLFunctionResult == 0)
				dt = GetDateTimeFromTimeT(time_t);
			else
				dt = new DateTime(0);// DateTime.MinValue;

			return dt;
		}
		/// <summary>
		/// Converts a DateTime object to a uint time_t.
		/// </summary>
		/// <param name="dtValue">The DateTime object.</param>
		/// <returns>A number of seconds that have passed since midnight, January 1, 1970.</returns>
		public static uint GetTimeTFromDateTime(DateTime dtValue)
		{
			// Fractional seconds are truncated by the cast.
			return (uint)((dtValue - C_BASE_DATE).TotalSeconds);
		}
	}
}
