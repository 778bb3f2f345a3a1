namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for PWCurrentCulture.
	/// </summary>
	public class PWCurrentCulture
	{
		/// <summary>
		/// No state and no members; constructing it has no effect.
		/// </summary>
		public PWCurrentCulture()
		{
		}
	}
}
