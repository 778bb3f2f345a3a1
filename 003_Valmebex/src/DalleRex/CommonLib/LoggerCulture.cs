using System.Globalization;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// The culture loggers speak: '.' as decimal point whatever the machine's locale.
	/// </summary>
	public static class LoggerCulture
	{
		private static readonly CultureInfo m_Instance = CultureInfo.ReadOnly(CultureInfo.InvariantCulture);

		/// <summary>
		/// The logger culture.
		/// </summary>
		public static CultureInfo Instance
		{
			get { return m_Instance; }
		}
	}
}
