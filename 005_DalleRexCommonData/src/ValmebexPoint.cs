/*
 * Holds a geographic position and a screen position, and reads or writes them as the Coordinates
 * section of an XML document through PWObject. OnLoad and OnSave format numbers with
 * LanguageConversion's NumberFormat so that saved text reads back the same, while ToProperties and
 * ToString use the current culture. A latitude and longitude of -1 mark a missing coordinate.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for ValmebexPoint.
	/// </summary>
	[Serializable]
	public class ValmebexPoint
    {
        public static string M_ConfigSectionName = "Coordinates";
        static string M_LatitudeKey  = "latitude";
        static string M_LongitudeKey = "longitude";
        static string M_ScreenLocationX = "x_screen";
        static string M_ScreenLocationY = "y_screen";

		public double	m_latitude;
		public double	m_longitude;
        /// <summary>
        /// Public and not readonly, so changing it changes what later parameterless constructions
        /// store.
        /// </summary>
        public static double	M_NoCordinate	= -1;
		public int		m_screenX;
		public int		m_screenY;

        //Default Constructor
        public ValmebexPoint()
        {
            m_latitude  = M_NoCordinate;
            m_longitude = M_NoCordinate;
            m_screenX = 0;
            m_screenY = 0;
        }
		//Constructor
		public ValmebexPoint(double latitude, double longitude, int screenX, int screenY)
		{
			m_latitude	= latitude;
			m_longitude = longitude;
			m_screenX	= screenX;
			m_screenY	= screenY;
		}

        public static ValmebexPoint OnLoad(XmlDocument xmlDocument)
        {
            ValmebexPoint valmebexPoint = null;
            // A null dictionary makes OnLoad return null rather than a default point.
            Dictionary<string, string> valmebexConfigDictionary = PWObject.LoadProperties(xmlDocument, M_ConfigSectionName, true);
            if (valmebexConfigDictionary != null)
            {
                DalleRex.CommonLib.LanguageConversion conversion = new DalleRex.CommonLib.LanguageConversion();
                valmebexPoint = new ValmebexPoint();
                // Latitude and longitude are required. A missing key throws KeyNotFoundException,
                // and text that cannot be parsed throws FormatException.
                valmebexPoint.m_latitude = Double.Parse(valmebexConfigDictionary[M_LatitudeKey], conversion.NumberFormat);
                valmebexPoint.m_longitude = Double.Parse(valmebexConfigDictionary[M_LongitudeKey], conversion.NumberFormat);
                try
                {
                    // Screen coordinates are optional and fall back to 0 when the key is absent,
                    // but a value that is present and not an integer still throws FormatException.
                    valmebexPoint.m_screenX = int.Parse(valmebexConfigDictionary[M_ScreenLocationX], conversion.NumberFormat);
                }
                catch (KeyNotFoundException)
                {
                    valmebexPoint.m_screenX = 0;
                }
                try
                {
                    valmebexPoint.m_screenY = int.Parse(valmebexConfigDictionary[M_ScreenLocationY], conversion.NumberFormat);
                }
                catch (KeyNotFoundException)
                {
                    valmebexPoint.m_screenY = 0;
                }
            }
            return valmebexPoint;
        }

        public void OnSave(XmlDocument xmlDocument)
        {
            Dictionary<string, string> Vars = new Dictionary<string, string>();
            DalleRex.CommonLib.LanguageConversion conversion = new DalleRex.CommonLib.LanguageConversion();
            Vars[M_LatitudeKey]     = this.m_latitude.ToString(conversion.NumberFormat);
            Vars[M_LongitudeKey]    = this.m_longitude.ToString(conversion.NumberFormat);
            Vars[M_ScreenLocationX] = this.m_screenX.ToString(conversion.NumberFormat);
            Vars[M_ScreenLocationY] = this.m_screenY.ToString(conversion.NumberFormat);

            PWObject.SaveSiteProperties(xmlDocument, Vars, M_ConfigSectionName, true);
        }

        public Dictionary<string, String> ToProperties()
        {
            Dictionary<string, String> properties = new Dictionary<string, String>();
            // Formats with the current culture, unlike OnSave, so 51.5 becomes "51,5" under a
            // culture that uses a decimal comma.
            properties[M_LatitudeKey] = this.m_latitude.ToString();
            properties[M_LongitudeKey] = this.m_longitude.ToString();
            properties[M_ScreenLocationX] = this.m_screenX.ToString();
            properties[M_ScreenLocationY] = this.m_screenY.ToString();
            return properties;
        }


        public override string ToString()
		{
            // Rounds to six decimals for display only, so 51.12345678 shows as 51.123457; the
            // fields keep full precision.
            return ("(" + System.Math.Round(m_latitude, 6).ToString() + "," + System.Math.Round(m_longitude, 6).ToString() + ")");
		}

    }
}
