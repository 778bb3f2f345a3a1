using System.Globalization;

namespace Valmebex.Commands.Fields
{
    /// <summary>
    /// The culture the device talks in: '.' as decimal point, whatever the PC's culture is.
    /// </summary>
    public static class DeviceCulture
    {
        private static readonly CultureInfo m_Instance = CultureInfo.ReadOnly(CultureInfo.InvariantCulture);

        /// <summary>
        /// The device culture.
        /// </summary>
        public static CultureInfo Instance
        {
            get { return m_Instance; }
        }
    }
}
