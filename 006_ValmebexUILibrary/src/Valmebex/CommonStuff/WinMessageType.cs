/*
 * Gives the Windows message number 0x0219 the name DeviceChanged.
 */
namespace Valmebex.CommonStuff
{
    public enum WinMessageType
    {
        DeviceChanged = 0x0219
    }
}
