/*
 * Checks the unit conversions in both directions, checks that conversions between unrelated
 * quantities or of NaN are refused, and checks that the texts for units, logging functions and
 * readings types parse back to their enums. Conversions run in decimal and are rounded to four
 * places before each comparison, so small errors carried in from the double inputs do not fail the
 * tests.
 */
using DalleRex.CommonData;
using Xunit;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// Unit conversion both ways, unit texts and parsing back, and logging function texts.
	/// </summary>
	public class UnitsTests
	{
		/// <summary>
		/// Cases: 2 l/s gives 7.2 m³/h, 10 m gives 980.584 mbar, 100 °C gives 212 °F, 0 °C gives
		/// 273.15 K, and 1500 µS gives 1.5 mS.
		/// </summary>
		[Theory]
		[InlineData(DataUnitsEnum.LitresPerSecond, DataUnitsEnum.CubicMetresPerHour, 2, 7.2)]
		[InlineData(DataUnitsEnum.Metres, DataUnitsEnum.MilliBar, 10, 980.584)]
		[InlineData(DataUnitsEnum.DegreesCentigrade, DataUnitsEnum.DegreesFarenheit, 100, 212)]
		[InlineData(DataUnitsEnum.DegreesCentigrade, DataUnitsEnum.DegreesKelvin, 0, 273.15)]
		[InlineData(DataUnitsEnum.MicroSiemens, DataUnitsEnum.MilliSiemens, 1500, 1.5)]
		public void ConvertUnits_GoesBothWays(DataUnitsEnum eFrom, DataUnitsEnum eTo, double dValue, double dExpected)
		{
			decimal mThere = DataUnitsType.ConvertUnits((decimal)dValue, eFrom, eTo);
			Assert.Equal((decimal)dExpected, decimal.Round(mThere, 4));
			// Converting the result back must return the starting value to four places.
			Assert.Equal((decimal)dValue, decimal.Round(DataUnitsType.ConvertUnits(mThere, eTo, eFrom), 4));
		}

		[Fact]
		public void ConvertUnits_BetweenGroups_IsRefused()
		{
			decimal mResult;
			// Flow and length are in different groups, so TryConvertUnits returns false.
			Assert.False(DataUnitsType.TryConvertUnits(1m, DataUnitsEnum.LitresPerSecond, DataUnitsEnum.Metres, out mResult));
		}

		[Fact]
		public void TryConvertUnits_OfANonNumber_IsRefused()
		{
			double dResult;
			Assert.False(DataUnitsType.TryConvertUnits(double.NaN, DataUnitsEnum.Metres, DataUnitsEnum.MilliMetres, out dResult));
			// When the conversion is refused, the output is NaN rather than zero.
			Assert.True(double.IsNaN(dResult));
		}

		[Fact]
		public void UnitTexts_ComeFromResources_AndParseBack()
		{
			// true asks for the short symbol and false for the longer name, and the longer name
			// must parse back.
			Assert.Equal("l/s", DataUnitsType.GetDescription(DataUnitsEnum.LitresPerSecond, true));
			string strName = DataUnitsType.GetDescription(DataUnitsEnum.LitresPerSecond, false);
			Assert.False(string.IsNullOrEmpty(strName));
			Assert.Equal(DataUnitsEnum.LitresPerSecond, DataUnitsType.Parse(strName));
			// Parse also accepts the symbol written with a superscript three.
			Assert.Equal(DataUnitsEnum.CubicMetresPerHour, DataUnitsType.Parse("m³/h"));
		}

		[Fact]
		public void LoggingFunctionType_HasText()
		{
			LoggingFunctionType objType = (LoggingFunctionType)LoggingFunctionEnum.Pressure;
			Assert.False(string.IsNullOrEmpty(objType.ToString()));
			Assert.Equal(LoggingFunctionEnum.Pressure, LoggingFunctionType.Parse(objType.ToString()));
		}

		[Fact]
		public void ChannelConfig_pH_HasDescription()
		{
			ChannelConfig objChannel = new ChannelConfig { LoggingFunction = LoggingFunctionEnum.pH };
			// The pH description keeps its lower-case form.
			Assert.Equal("pH", objChannel.LoggingFunctionDescription);
		}

		[Fact]
		public void ReadingsType_ComparisonText_ParsesBack()
		{
			ReadingsType objType = (ReadingsType)ReadingsTypeEnum.Comparison;
			// The text from ToString(true) must be accepted by Parse.
			Assert.Equal(ReadingsTypeEnum.Comparison, ReadingsType.Parse(objType.ToString(true)));
		}
	}
}
