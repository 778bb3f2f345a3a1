/*
 * Checks that JulianConversion gives the same seconds count for one time in every input form:
 * DateTime, full or short date text, and the packed logger word. It also checks that
 * ReadingInterval parses, describes and lists sampling intervals. Conversions are compared with
 * DateTimeToJulSecs rather than with fixed numbers, so the epoch of the count is never asserted.
 * The last test checks week and quarter-hour rounding in the date utilities.
 */
using System;
using DalleRex.CommonData;
using Xunit;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// Logger time conversion (JulianConversion) and reading interval parsing.
	/// </summary>
	public class TimeTests
	{
		[Fact]
		public void JulianConversion_StringsAndDatesAgree()
		{
			JulianConversion objJulian = new JulianConversion();
			DateTime dt = new DateTime(2004, 1, 30, 12, 30, 0);
			long lSecs = objJulian.DateTimeToJulSecs(dt);

			// The text is day first, with a two-digit day and month and a four-digit year.
			Assert.Equal(lSecs, objJulian.StrToJulSecs("30/01/2004 12:30:00"));
			Assert.Equal(dt, objJulian.JulianToDateTime(lSecs));
			// Date only: day, month and four-digit year at offsets 0, 3 and 6 like its siblings.
			Assert.Equal(objJulian.DateTimeToJulSecs(dt.Date), objJulian.DateStrToJulSecs("30/01/2004 00:00:00"));
			Assert.Equal(objJulian.DateTimeToJulSecs(dt.Date), objJulian.StrToJulSecsShort("30/01/2004"));
		}

		[Fact]
		public void JulianConversion_TwoDigitYearsAndWholeHours()
		{
			JulianConversion objJulian = new JulianConversion();
			// The two-digit year 04 must give the same seconds as the year 2004.
			Assert.Equal(objJulian.DateTimeToJulSecs(new DateTime(2004, 1, 30)), objJulian.StrToJulSecsShort("30/01/04"));
			// Midnight and a whole hour, both with zero minutes, must be accepted.
			Assert.True(objJulian.ValidateTime("00:00"));
			Assert.True(objJulian.ValidateTime("14:00"));
		}

		[Fact]
		public void JulianConversion_LoggerWordRoundTrip()
		{
			JulianConversion objJulian = new JulianConversion();
			// Days since 1976 reach bit 31 of the word from November 2020 on.
			long lSecs = objJulian.DateTimeToJulSecs(new DateTime(2024, 6, 15, 23, 59, 0));
			Assert.Equal(lSecs, objJulian.LoggerTimeToJulian(objJulian.GetTimeLoggerFormat(lSecs)));
			// The top bits of the word hold whole days, so shifting right by 17 leaves today's
			// seconds divided by 86400.
			Assert.Equal((uint)(objJulian.DateTimeToJulSecs(DateTime.Now.Date) / 86400), objJulian.GetCurTimeLoggerFormat(0) >> 17);
		}

		[Theory]
		[InlineData("15 minutes", 900)]
		[InlineData("1 Hour", 3600)]
		[InlineData("30 sec", 30)]
		[InlineData("1 day", 86400)]
		public void ReadingInterval_Parses(string strText, int iSeconds)
		{
			// The enum value is the interval in seconds, so the text can be compared with a cast
			// of the expected count. The texts vary in capitalisation, plural and abbreviation.
			Assert.Equal((ReadingIntervalEnum)iSeconds, ReadingInterval.Parse(strText));
		}

		[Theory]
		[InlineData("15")]
		[InlineData("fifteen minutes")]
		[InlineData("0 minutes")]
		public void ReadingInterval_RejectsBadText(string strText)
		{
			// A missing unit, a spelled-out number and a zero count each throw
			// LoggedDataException.
			Assert.Throws<LoggedDataException>(() => ReadingInterval.Parse(strText));
		}

		[Fact]
		public void ReadingInterval_TextAndRange()
		{
			Assert.Equal(900, (int)new ReadingInterval(TimeSpan.FromMinutes(15)).GetTimeSpan().TotalSeconds);
			// 90 seconds is not one of the enum's intervals, so the conversion gives riUnknown.
			Assert.Equal(ReadingIntervalEnum.riUnknown, (ReadingIntervalEnum)new ReadingInterval(TimeSpan.FromSeconds(90)));
			Assert.Equal("15 Minutes", new ReadingInterval(ReadingIntervalEnum.ri15min).ToString());
			// The list runs from ri1sec up to the given maximum, which is included.
			ReadingIntervalEnum[] arr = ReadingInterval.GetAvailableReadingIntervals(ReadingIntervalEnum.ri1min);
			Assert.Equal(ReadingIntervalEnum.ri1sec, arr[0]);
			Assert.Equal(ReadingIntervalEnum.ri1min, arr[arr.Length - 1]);
		}

		[Fact]
		public void RoundDateTimeDown_WeekStartsMondayAndSecondsAreWhole()
		{
			// Sunday 16 June 2024 belongs to the week that starts on Monday 10 June.
			Assert.Equal(new DateTime(2024, 6, 10), Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(new DateTime(2024, 6, 16, 9, 0, 0), TimeSpan.FromDays(7)));
			// 10:07:20 plus five ticks rounds down to 10:00 with a 15-minute step, and the extra
			// ticks are dropped as well.
			Assert.Equal(new DateTime(2024, 6, 12, 10, 0, 0), Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(new DateTime(2024, 6, 12, 10, 7, 20).AddTicks(5), TimeSpan.FromMinutes(15)));
		}
	}
}
