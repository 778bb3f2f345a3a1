namespace Valmebex.Utilities
{
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// ADSUtilities contains methods which enable the EXE to function differently, depending on what resource files are located in the application directory.
	/// </summary>
	public class ADSUtilities
	{

        public static bool IsADSVersion()
		{
			return File.Exists(ADSUtilities.m_strADSFilePath);
		}

		public static bool IsADSVersion(out string strADSFilePath)
		{
			strADSFilePath = ADSUtilities.m_strADSFilePath;

			return ADSUtilities.IsADSVersion();
		}

		/// <summary>
		/// Built once from Application.StartupPath when the type initializes, while each check
		/// reads the disk again.
		/// </summary>
		private static string m_strADSFilePath = Path.Combine(Application.StartupPath, "ExampleBrand.png");
	}
}
