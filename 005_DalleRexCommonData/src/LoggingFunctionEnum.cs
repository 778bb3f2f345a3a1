namespace DalleRex.CommonData
{
	/// <summary>
	/// What a logging function measures; sent to a logger as one byte. None and Unknown bound the range.
	/// </summary>
	public enum LoggingFunctionEnum : byte
	{
		None = 0,
		ACCUMALATION,
		AVERAGED_FLOW,
		Analogue,
		ChangeOfState,
		Chlorine,
		Colour,
		Conductivity,
		Depth,
		DissolvedOxygen,
		Energy,
		Flow,
		Height,
		INSTANT_FLOW,
		Power,
		Pressure,
		REDOX,
		Rainfall,
		Temperature,
		TemperatureDegC,
		Turbidity,
		UVEnergy,
		UVIntensity,
		VELOCITY,
		Velocity,
		Volume,
		flw,
		pH,
		Unknown
	}
}
