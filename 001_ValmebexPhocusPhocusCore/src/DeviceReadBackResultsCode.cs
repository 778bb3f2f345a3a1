using Valmebex.Phocus.PhocusComms;

namespace Valmebex.PhocusCore
{
    /// <summary>
    /// What a finished readback's last RECREAD answered: END LOG after records were read (the
    /// module answers NO DATA when it held none).
    /// </summary>
    public static class DeviceReadBackResultsCode
    {
        public const ResultCodes SuccessWithLog = ResultCodes.PHSCMD_ERR_END_LOG;
    }
}
