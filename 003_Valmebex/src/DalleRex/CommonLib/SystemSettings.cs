/*
 * Holds one process-wide setting, which application type is running, in a singleton created
 * eagerly and reached through Instance; the value reads Unknown until something sets it.
 */
namespace DalleRex.CommonLib
{
    public class SystemSettings
    {
        public enum AppType{
            Unknown,
            DalleRex,
            DalleRexNet,
            DalleRexSMS,
            Viewer,
        }

        private static SystemSettings m_Instance = new SystemSettings();
        private SystemSettings() { }
        public static SystemSettings Instance { get { return m_Instance; } }

        private AppType m_AppType = AppType.Unknown;
        public AppType Application { get { return m_AppType; } set { m_AppType = value; } }
    }
}
