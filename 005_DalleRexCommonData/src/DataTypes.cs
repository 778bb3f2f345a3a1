/*
 * Selects which kind of data RemotePWObject asks its remote callback for, such as log, pump or
 * site data.
 */
namespace DalleRex.CommonData
{
    public enum DataTypes
    {
        GeneralEvents = 0,
        AllEvents = 1,
        LogData = 2,
        Overflow = 3,
        RainGauge = 4,
        Pump = 5,
        DailyStatistics = 6,
        Site = 7,
    }
}
