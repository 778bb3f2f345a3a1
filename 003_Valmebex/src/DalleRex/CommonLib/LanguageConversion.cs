namespace DalleRex.CommonLib
{
	/// <summary>
	/// The fixed number and date format under the name DalleRex code uses for it: Valmebex.CommonStuff.LanguageFormat.
	/// </summary>
	public class LanguageConversion : Valmebex.CommonStuff.LanguageFormat
	{
	}
}
