namespace Valmebex.Win32
{
  /// <summary>
  /// Index of a system metric for GetSystemMetrics (the Win32 SM_ values).
  /// </summary>
  public enum SystemMetrics
  {
    SM_CXSCREEN = 0,
    SM_CYSCREEN = 1,
    SM_CXVSCROLL = 2,
    SM_CYHSCROLL = 3,
    SM_CYCAPTION = 4,
    SM_CXBORDER = 5,
    SM_CYBORDER = 6
  }
}
