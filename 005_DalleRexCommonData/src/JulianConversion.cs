/*
 * Converts between DateTime values, "dd/MM/yy" or "dd/MM/yyyy" strings, counts of seconds since
 * midnight on 1 January 1976, and a packed logger time. The seconds count adds NumDays for each
 * whole year from 1976 and MonthDays for each whole month, then the days, hours and minutes, so it
 * follows the Gregorian leap rule. The packed form shifts whole days since 1976 left by 17 bits
 * and keeps the seconds of the day in the low 17 bits. GetTimeLoggerFormat and LoggerTimeToJulian
 * convert between the packed form and the seconds count. The remaining methods format durations
 * and check date and time strings.
 */
using System;

namespace DalleRex.CommonData
{
  public class JulianConversion
  {
    // The 17 lower bits are the time of day in seconds from 0:00. 
    // The next 15 bits are the date, the integer number of whole days 
    // from January 1, 1976.

    private const long LOGGER_TIME_MASK = 0x1FFFF;
    private readonly System.DateTime	BaseDate	= new System.DateTime(1976,1,1);

    public JulianConversion()
    {
    }

    public System.DateTime JulianToDateTime(long a_lngJulian)
    {
      // For example, 86400 gives 2 January 1976 00:00.
      return BaseDate.AddSeconds(a_lngJulian);
    }

    /// <summary>
    /// Parses "dd/MM/yy" or "dd/MM/yyyy" into seconds at midnight of that day. A two-digit year of
    /// 76 or above is read as 19xx; any lower value is read again as four digits where there are
    /// four, and as 20xx where there are two.
    /// </summary>
    public int StrToJulSecsShort(string a_strDataTime)
    {
      int intJulian = 0, i;
      //format = "00/00/0000 ";
      int intDay = System.Convert.ToInt32(a_strDataTime.Substring(0,2));
      int intMonth = System.Convert.ToInt32(a_strDataTime.Substring(3,2));
      int intYear = System.Convert.ToInt32(a_strDataTime.Substring(6,2));
      
      // The two digits at index 6 are the whole year in "dd/MM/yy" but only the century in
      // "dd/MM/yyyy". For example, "19" from "1976" is below 76, so the four digits are read
      // instead.
      if (intYear < 76 && a_strDataTime.Length >= 10)
        intYear = System.Convert.ToInt32(a_strDataTime.Substring(6,4));

        // This if is not nested in the one above despite the indentation, and the else pairs with
        // the inner if. So 08 becomes 2008 and 80 becomes 1980, while four-digit years are left
        // alone.
        if (intYear < 1900) 
         if (intYear < 76)
           intYear+=2000;
         else
           intYear+=1900;

      // Example: "02/03/1976" adds no whole years, then January (31 days) and leap February (29
      // days), then 1 day, giving 61 days or 5,270,400 seconds.
      for (i=1976;i < intYear;i++)
        intJulian +=  System.Convert.ToInt32(NumDays(i) * 86400);

      bool leap = (NumDays(intYear) == 366);

      for (i=1;i<intMonth;i++)
        intJulian += System.Convert.ToInt32(MonthDays(i, leap) * 86400);

      intJulian += System.Convert.ToInt32((intDay-1) * 86400);
      return intJulian;
    }

    public int StrToJulSecs(string a_strDataTime)
    {
      int intJulian = 0;
      int i;
      //format = "00/00/0000 00:00:00";
      int intDay = System.Convert.ToInt32(a_strDataTime.Substring(0, 2));
      int intMonth = System.Convert.ToInt32(a_strDataTime.Substring(3, 2));
      int intYear = System.Convert.ToInt32(a_strDataTime.Substring(6, 2));
      // Expects the hour and minute at indexes 11 and 14, as in "30/01/2004 10:30:00"; seconds are
      // not counted.
      int intHour = System.Convert.ToInt32(a_strDataTime.Substring(11, 2));
      int intMinute = System.Convert.ToInt32(a_strDataTime.Substring(14, 2));

      // Any two digits below 76 are taken as a century, so the year is read again as four digits.
      if (intYear < 76)
        intYear = System.Convert.ToInt32(a_strDataTime.Substring(6, 4));

        if (intYear < 1900)
          if (intYear < 76)
            intYear += 2000;
          else
            intYear += 1900;

      for (i = 1976; i < intYear; i++)
        intJulian += System.Convert.ToInt32(NumDays(i) * 86400);

      bool leap = (NumDays(intYear) == 366);

      for (i = 1; i < intMonth; i++)
        intJulian += System.Convert.ToInt32(MonthDays(i, leap) * 86400);

      intJulian += System.Convert.ToInt32((intDay - 1) * 86400);
      intJulian += System.Convert.ToInt32(intHour*3600);
      intJulian += System.Convert.ToInt32(intMinute*60);
      return intJulian;
    }
    
    /// <summary>
    /// Counts to the minute; the DateTime's seconds and milliseconds are dropped.
    /// </summary>
    public long DateTimeToJulSecs(System.DateTime a_objDateTime)
    {
      long intJulian = 0;
      int i;
      int intDay		= a_objDateTime.Day;
      int intMonth		= a_objDateTime.Month;
      int intYear		= a_objDateTime.Year;
      int intHour		= a_objDateTime.Hour;
      int intMinute		= a_objDateTime.Minute;

      if (intYear < 1900) 
        if (intYear < 76)
          intYear+=2000;
        else
          intYear+=1900;

      for (i = 1976; i < intYear; i++)
        intJulian += System.Convert.ToInt64(NumDays(i) * 86400);

      bool leap = (NumDays(intYear) == 366);

      for (i = 1; i < intMonth; i++)
        intJulian += System.Convert.ToInt64(MonthDays(i, leap) * 86400);

      intJulian += System.Convert.ToInt64((intDay - 1) * 86400);
      intJulian += System.Convert.ToInt64(intHour * 3600);
      intJulian += System.Convert.ToInt64(intMinute * 60);
      return intJulian;
    }

    /// <summary>
    /// Accept date and time in string format ("30/01/2004 00:00:00")
    /// </summary>
    /// <param name="a_strDataTime"></param>
    /// <returns></returns>
    public long DateStrToJulSecs(string a_strDataTime)
    {
      long intJulian = 0;
      int i;
      //format = "00/00/0000 00:00:00";
      int intDay = System.Convert.ToInt32(a_strDataTime.Substring(0, 2));
      int intMonth = System.Convert.ToInt32(a_strDataTime.Substring(3, 2));
      // Always reads a four-digit year and ignores any time, so the result is midnight of that
      // day.
      int intYear = System.Convert.ToInt32(a_strDataTime.Substring(6, 4));

      if (intYear < 1900)
        if (intYear < 76)
          intYear += 2000;
        else
          intYear += 1900;

      for (i = 1976; i < intYear; i++)
        intJulian += System.Convert.ToInt64(NumDays(i) * 86400);

      bool leap = (NumDays(intYear) == 366);

      for (i = 1; i < intMonth; i++)
        intJulian += System.Convert.ToInt64(MonthDays(i, leap) * 86400);

      intJulian += System.Convert.ToInt64((intDay - 1) * 86400);
      return intJulian;
    }

    /// <summary>
    /// Returns the current local time, shifted by a_intOffset seconds, in the packed logger form.
    /// </summary>
    public uint GetCurTimeLoggerFormat(int a_intOffset)
    {
      int i;
      uint minutes;
      long intJulian = 0;
      System.DateTime objDateNow = System.DateTime.Now;

      intJulian += System.Convert.ToInt64(objDateNow.Hour * 3600);
      intJulian += System.Convert.ToInt64(objDateNow.Minute * 60);
      intJulian += System.Convert.ToInt64(objDateNow.Second);

      intJulian += a_intOffset;

      // Only one day of overflow is carried. For example, 23:30:00 with an offset of 3600 gives
      // 88200, which becomes 1800 seconds on the next day.
      if (intJulian >= 86400) //Seconds per day....
      {
        intJulian -= 86400;
        objDateNow = objDateNow.AddDays(1);
      }

      int intDays = 0;
      for (i = 1976; i < objDateNow.Year; i++)
        intDays +=  NumDays(i);

      bool leap = (NumDays(objDateNow.Year) == 366);

      for (i = 1; i < objDateNow.Month; i++)
        intDays += MonthDays(i, leap);
      
      intDays += System.Convert.ToInt32(objDateNow.Day - 1);

      // Days fill the upper 15 bits, and the low 17 bits hold values up to 131071, which is enough
      // for 86399 seconds.
      minutes =  System.Convert.ToUInt32(intDays) << 17;
      minutes += System.Convert.ToUInt32(intJulian);

      return minutes;
    }

    /// <summary>
    /// Example: 90000 seconds is 1 day and 3600 seconds, packed as 131072 + 3600 = 134672.
    /// </summary>
    public uint GetTimeLoggerFormat(long a_lngJulTime)
    {
      uint days;
      int intJul = System.Convert.ToInt32(a_lngJulTime / 86400);
      days = System.Convert.ToUInt32(intJul) << 17;
      days += System.Convert.ToUInt32(a_lngJulTime % 86400);

      return days;
    }

    /// <summary>
    /// Reverses GetTimeLoggerFormat: 134672 masks to 3600 seconds and shifts to day 1, giving
    /// 90000.
    /// </summary>
    public int LoggerTimeToJulian(uint a_untLoggerTime)
    {
      int intTime = System.Convert.ToInt32(a_untLoggerTime & LOGGER_TIME_MASK);
      int intDay = System.Convert.ToInt32(a_untLoggerTime >> 17);
      intDay *= 86400;
      intDay += intTime;
      return intDay;
    }

    /// <summary>
    /// Gives the current local time as seconds since 1976, to the second.
    /// </summary>
    public uint GetCurrentJulianTime()
    {
      int i;
      System.DateTime objDateNow = System.DateTime.Now;
      uint intJulian = 0;

      for (i = 1976; i < objDateNow.Year; i++)
        intJulian += System.Convert.ToUInt32(NumDays(i) * 86400);

      bool leap = (NumDays(objDateNow.Year) == 366);

      for (i = 1; i < objDateNow.Month; i++)
        intJulian += System.Convert.ToUInt32(MonthDays(i, leap) * 86400);

      intJulian += System.Convert.ToUInt32((objDateNow.Day - 1) * 86400);
      intJulian += System.Convert.ToUInt32(objDateNow.Hour * 3600);
      intJulian += System.Convert.ToUInt32(objDateNow.Minute * 60);
      intJulian += System.Convert.ToUInt32(objDateNow.Second);
      return intJulian;
    }

    /// <summary>
    /// Hours are not wrapped at 24, so 90061 gives "25:01:01"; D2 pads each part to at least two
    /// digits.
    /// </summary>
    public string lngJulSecsToDurationStr(long a_lngJulSecs)
    {
      string strDuration = null;

      int intHours = System.Convert.ToInt32(a_lngJulSecs / 3600);
      a_lngJulSecs -= intHours * 3600L;
      int intMin = System.Convert.ToInt32(a_lngJulSecs / 60);
      int intSec = System.Convert.ToInt32(a_lngJulSecs - (intMin * 60L));

      strDuration = string.Format("{0:D2}:{1:D2}:{2:D2}", intHours, intMin, intSec);

      return strDuration;
    }
    /// <summary>
    /// Reads the date from the first eight characters and the time from the five starting at index
    /// 10. Both checks parse with Convert.ToInt32, so non-digit characters throw instead of
    /// returning false.
    /// </summary>
    public bool ValidateDateTime(string a_strDateTime)
    {
      if (ValidateDate(a_strDateTime.Substring(0, 8)))
      {
        if (ValidateTime(a_strDateTime.Substring(10, 5)))
          return true;
        else
          return false;
      }
      else
      {
        return false;
      }

    }

    public bool ValidateTime(string a_strDateTime)
    {
      //format = "00:00";
      int intHour = System.Convert.ToInt32(a_strDateTime.Substring(0, 2));
      int intMinute = System.Convert.ToInt32(a_strDateTime.Substring(3, 2));

      if ((intHour > 23) || (intHour < 0))
        return false;

      if ((intMinute > 59) || (intMinute < 0))
        return false;

      return true;
    }

    public bool ValidateDate(string a_strDateTime)
    {
      //format = "00/00/00";
      int intDay = System.Convert.ToInt32(a_strDateTime.Substring(0, 2));
      int intMonth = System.Convert.ToInt32(a_strDateTime.Substring(3, 2));
      int intYear = System.Convert.ToInt32(a_strDateTime.Substring(6, 2));

      // A zero day, month or two-digit year is rejected, so "01/01/00" fails.
      if ((intDay == 0) || (intMonth == 0) || (intYear == 0))
        return false;

      if ((intYear > 100) && (intYear < 1976))
        return false;

      if ((intMonth > 12) || (intMonth < 0))
        return false;

      // Two-digit years below 76 become 20xx and the rest 19xx, matching the 1976 base.
      if (intYear < 76)
        intYear += 2000;
      else
        intYear += 1900;

      bool leap = NumDays(intYear) == 366;
      int intDaysInMonth = MonthDays(intMonth, leap);

      // Example: "29/02/01" is in 2001, which is not a leap year, so February has 28 days and the
      // date fails.
      if ((intDay <= 0) || (intDay > intDaysInMonth))
        return false;

      return true;
    }

    /// <summary>
    /// Gregorian rule: 2004 and 2000 have 366 days, while 1900 and 2001 have 365.
    /// </summary>
    private int NumDays(int a_intYear)
    {
      if (a_intYear % 4 != 0)
        return 365;

      if (a_intYear % 400 == 0)
        return 366;

      if (a_intYear % 100 == 0)
        return 365;

      return 366;
    }

    /// <summary>
    /// Any month number not listed, including out-of-range ones such as 13, gets 30 days.
    /// </summary>
    private int MonthDays(int a_intMonth, bool a_blnLeap)
    {
      if ((a_intMonth == 1) || (a_intMonth == 3) || (a_intMonth == 5) || (a_intMonth == 7) || (a_intMonth == 8) || (a_intMonth == 10) || (a_intMonth == 12))
        return 31;

      if (a_intMonth == 2)
        return a_blnLeap ? 29 : 28;

      return 30;
    }

    /// <summary>
    /// Uses the same hh:mm:ss split as lngJulSecsToDurationStr, for int input.
    /// </summary>
    public string JulSecsToDurationStr(int a_intJulSecs)  // convert Julian Seconds to Duration String
    {
      int hours = a_intJulSecs / 3600;
      a_intJulSecs -= (hours * 3600);
      int minutes = a_intJulSecs / 60;
      int seconds = a_intJulSecs - (minutes * 60);

      string durationStr = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
      return durationStr;
    }

  }
}
