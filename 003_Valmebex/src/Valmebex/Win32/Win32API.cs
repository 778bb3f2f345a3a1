/*
 * Declares P/Invoke imports from kernel32, user32 and comctl32, together with window,
 * animation-control and hit-test message constants and the structures those calls marshal. Thin
 * public overloads take typed enums, cast them to integers and pass 0 for optional pointers.
 * FindFirstFile and FindNextFile convert the native find record into a FindData. Small helpers
 * check handles, read overlapped status, convert between time_t seconds and DateTime, and pack two
 * 16-bit words into an int.
 */
using System;
using System.Runtime.InteropServices;


namespace Valmebex.Win32
{
  public class Win32API
  {
    #region CONSTANTS

    private const string DLL_PATH = "kernel32.dll";
    private const string USER_DLL = "user32.dll";

    /// <summary>
    /// Macro: -1.
    /// </summary>
    private static int INVALID_HANDLE_VALUE = -1;
    /// <summary>
    /// Macro: 997.
    /// </summary>
    public static int ERROR_IO_PENDING = 997;

    public const int ICC_ANIMATE_CLASS  = 0x00000080;

    /// <summary>
    /// Determines which portion of a window corresponds to a particular screen coordinate.
    /// </summary>
    public const int WM_NCHITTEST = 0x0084;

    public const int ACM_OPENA = (0x0400 + 100);
    public const int ACM_OPENW = (0x0400 + 103);
    /// <summary>
    /// Set once in the static constructor to the ANSI or wide open message, whichever matches the
    /// platform's default character size.
    /// </summary>
    public static readonly int ACM_OPEN;

  public const int ACM_PLAY = (0x0400 + 101);
  public const int ACM_STOP = (0x0400 + 102);

  public const int ACN_START  = 1;
  public const int ACN_STOP  = 2;

  public const int ACS_AUTOPLAY = 0x0004;
  public const int ACS_CENTER = 0x0001;
  public const int ACS_TIMER = 0x0008;
  public const int ACS_TRANSPARENT  = 0x0002;

    /// <summary>
    /// Inside of window (client area).
    /// </summary>
    public const int HTCLIENT = 1;

    
    /// <summary>
    /// Border of a window that does not have a sizing border.
    /// </summary>
    public const int HTBORDER   = 18;


    #endregion


    #region INIT

    public Win32API()
    {
    }

    static Win32API()
    {
      // SystemDefaultCharSize is 1 on ANSI platforms and 2 on Unicode ones.
      if (Marshal.SystemDefaultCharSize == 1)
      {
        ACM_OPEN = ACM_OPENA;
      }
      else
      {
        ACM_OPEN = ACM_OPENW;
      }
    }

    #endregion


    #region STRUCTURES

    /// <summary>
    /// CharSet.Auto makes both name buffers ANSI or wide, matching the Auto imports of
    /// FindFirstFile and FindNextFile. The file size comes from ((ulong)nFileSizeHigh &lt;&lt; 32)
    /// | nFileSizeLow, so high 1 and low 0 give 4294967296 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential,
      CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public struct Win32FindData
    {
      public int        FileAttributes;
      public uint       creationTime_lowDateTime;
      public uint       creationTime_highDateTime;
      public uint       lastAccessTime_lowDateTime;
      public uint       lastAccessTime_highDateTime;
      public uint       lastWriteTime_lowDateTime;
      public uint       lastWriteTime_highDateTime;
      public uint       nFileSizeHigh;
      public uint       nFileSizeLow;
      public int      dwReserved0;
      public int      dwReserved1;
      /// <summary>
      /// Marshalled as a fixed inline buffer of 256 characters, not as a pointer.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
      public string   fileName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
      public string   alternateFileName;
    }

    #endregion

    /// <summary>
    /// Declared as a class, so it marshals to the native call as a pointer to the two sequential
    /// ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class INITCOMMONCONTROLSEX
    {
      public int dwSize;
      public int dwICC;

      public INITCOMMONCONTROLSEX()
      {
        // Two 4-byte ints give 8. The int constructor chains here, so dwSize is set on both paths.
        dwSize = 8; //獲取該結構體的大小
      }

      public INITCOMMONCONTROLSEX(int icc) : this()
      {
        dwICC = icc;
      }
    }


    #region REGISTRY MAIN

    [DllImport(Win32API.DLL_PATH, CharSet=CharSet.Auto)]
    public static extern int LoadLibraryEx (string lpLibFileName, int hFile, int dwFlags);

    [DllImport(Win32API.DLL_PATH, CharSet=CharSet.Auto)]
    public static extern int FreeLibrary (int hLibModule);

    #endregion


    #region GetSystemMenu
    //GetSystemMenu
    [DllImport(USER_DLL)]
    public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);
    #endregion

    #region AppendMenu 
    //AppendMenu
    [DllImport(USER_DLL)]
    public static extern bool AppendMenu(IntPtr hMenu,MenuFlags uFlags,uint   uIDNewItem, string lpNewItem);
    #endregion

    #region InsertMenu 
    //InsertMenu 
    [DllImport(USER_DLL)]
    public static extern bool InsertMenu(IntPtr hMenu , int uPosition, MenuFlags uFlags,uint   uIDNewItem, string lpNewItem);
    #endregion



    #region SendMessage

    /// <summary>
    /// The three overloads differ only in how lParam is marshalled. The string form follows
    /// CharSet.Auto.
    /// </summary>
    [DllImport(USER_DLL, CharSet=CharSet.Auto)]
    public static extern int SendMessage(System.Runtime.InteropServices.HandleRef hWnd, int wMsg, 
      int wParam, long lParam);

    [DllImport(USER_DLL, CharSet=CharSet.Auto)]
    public static extern int SendMessage(System.Runtime.InteropServices.HandleRef hWnd, int wMsg, 
      int wParam, IntPtr lParam);

    [DllImport(USER_DLL, CharSet=CharSet.Auto)]
    public static extern int SendMessage(System.Runtime.InteropServices.HandleRef hWnd, int wMsg, 
      int wParam, string lParam);

    #endregion


    #region INIT COMMON CONTROL
    
    [DllImport("comctl32.dll")]
    public static extern void InitCommonControls();

    /// <summary>
    /// Passing new INITCOMMONCONTROLSEX(ICC_ANIMATE_CLASS) registers the classes named by that
    /// flag, with dwSize already filled in.
    /// </summary>
    [DllImport("comctl32.dll", EntryPoint="InitCommonControlsEx")]
    public static extern bool InitCommonControls(INITCOMMONCONTROLSEX iccex);
    #endregion


    #region CREATE FILE


    [DllImport(Win32API.DLL_PATH, EntryPoint="CreateFile", SetLastError=true)] 
    private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, 
      int iDummy, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

    [DllImport(Win32API.DLL_PATH, EntryPoint="CreateFile", SetLastError=true)] 
    private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, 
      ref SecurityAttributes lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, 
      IntPtr hTemplateFile);


    /// <summary>
    /// Passes 0 in place of the security attributes pointer. Check the result with IsValidHandle
    /// and release it with CloseHandle.
    /// </summary>
    public static IntPtr CreateFile(string strFileName, GenericRights eDesiredAccess, ShareMode eShareMode, 
      CreationDisposition eCreationDisposition, FileAttributes eFlagsAndAttributes, IntPtr hTemplateFile)
    {
      return Win32API.CreateFile(strFileName, (uint)eDesiredAccess, (int)eShareMode, 0, 
        (int)eCreationDisposition, (int)eFlagsAndAttributes, hTemplateFile);
    }

    public static IntPtr CreateFile(string strFileName, GenericRights eDesiredAccess, ShareMode eShareMode, 
      ref SecurityAttributes lpSecurityAttributes, CreationDisposition eCreationDisposition, 
      FileAttributes eFlagsAndAttributes, IntPtr hTemplateFile)
    {
      return Win32API.CreateFile(strFileName, (uint)eDesiredAccess, (int)eShareMode, 
        ref lpSecurityAttributes, (int)eCreationDisposition, (int)eFlagsAndAttributes, 
        hTemplateFile);
    }
    #endregion


    #region CLOSE HANDLE


    [DllImport(Win32API.DLL_PATH, EntryPoint="CloseHandle")]
    public static extern bool CloseHandle(IntPtr hObject);
    #endregion


    #region GET LAST ERROR

    /// <summary>
    /// Marshal.GetLastWin32Error holds a value only after imports declared with SetLastError=true,
    /// such as CreateFile, ReadFile, WriteFile and GetOverlappedResult. It must be read before any
    /// other such call overwrites it.
    /// </summary>
    public static int GetLastError()
    {
      return Marshal.GetLastWin32Error();
    }


    #endregion


    #region WRITE & READ FILE

    [DllImport(Win32API.DLL_PATH, EntryPoint="WriteFile", SetLastError=true)]
    private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, 
      ref int lpNumberOfBytesWritten, int iDummy);

    [DllImport(Win32API.DLL_PATH, EntryPoint="WriteFile", SetLastError=true)]
    public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, 
      ref int lpNumberOfBytesWritten, ref System.Threading.NativeOverlapped lpOverlapped);


    /// <summary>
    /// Passes 0 as the overlapped pointer, so no OVERLAPPED structure reaches the native call.
    /// </summary>
    public static bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite, 
      ref int lpNumberOfBytesWritten)
    {
      return Win32API.WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, 
        ref lpNumberOfBytesWritten, 0);
    }


    [DllImport(Win32API.DLL_PATH, EntryPoint="ReadFile", SetLastError=true)]
    private static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, 
      ref int lpNumberOfBytesRead, int iDummy);

    [DllImport(Win32API.DLL_PATH, EntryPoint="ReadFile", SetLastError=true)]
    public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, 
      ref int lpNumberOfBytesRead, ref System.Threading.NativeOverlapped lpOverlapped);


    /// <summary>
    /// Like the WriteFile wrapper, it supplies 0 for the overlapped pointer. lpNumberOfBytesRead
    /// receives the count the native call reports.
    /// </summary>
    public static bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead, 
      ref int lpNumberOfBytesRead)
    {
      return Win32API.ReadFile(hFile, lpBuffer, nNumberOfBytesToRead, 
        ref lpNumberOfBytesRead, 0);
    }


    /// <summary>
    /// Reads only the InternalLow status word of the structure: any value other than 259 counts as
    /// completed. GetOverlappedResult then yields the transferred byte count.
    /// </summary>
    public static bool HasOverlappedIoCompleted(ref System.Threading.NativeOverlapped objOverlapped)
    {
      return (objOverlapped.InternalLow != (IntPtr)259);
    }
    #endregion




    #region GET OVERLAPPED RESULT


    [DllImport(Win32API.DLL_PATH, EntryPoint="GetOverlappedResult", SetLastError=true)]
    public static extern bool GetOverlappedResult(IntPtr hFile, 
      ref System.Threading.NativeOverlapped objOverlapped, ref int lpNumberOfBytesTransferred, 
      bool bWait);


    #endregion



    #region CancelIo

    [DllImport(Win32API.DLL_PATH, EntryPoint="CancelIo")]
    public static extern bool CancelIo(IntPtr hFile);


    #endregion


    #region FIND FIRST FILE

    [DllImport(Win32API.DLL_PATH, EntryPoint="FindFirstFile", CharSet=CharSet.Auto)]
    private static extern IntPtr FindFirstFile(string fileName, ref Win32FindData findFileData);

    [DllImport(Win32API.DLL_PATH, EntryPoint="FindNextFile", CharSet=CharSet.Auto)]
    private static extern bool FindNextFile(IntPtr hFindFile, ref Win32FindData findFileData);

    [DllImport(Win32API.DLL_PATH, EntryPoint="FindClose")]
    public static extern bool FindClose(IntPtr hFindFile);


    /// <summary>
    /// A fresh native record is filled and wrapped in a new FindData even when the call fails. Test
    /// the returned handle with IsValidHandle first, and close it with FindClose.
    /// </summary>
    public static IntPtr FindFirstFile(string strFileName, ref FindData objFindData)
    {
      Win32API.Win32FindData objFindData_2;

      objFindData_2 = new Win32API.Win32FindData();

      IntPtr hHandle = FindFirstFile(strFileName, ref objFindData_2);
      objFindData = new FindData(objFindData_2);


      return hHandle;
    }


    /// <summary>
    /// Continue &quot;FindFirstFile&quot;.
    /// </summary>
    /// <returns></returns>
    public static bool FindNextFile(IntPtr hFindFile, ref FindData objFindData)
    {
      Win32API.Win32FindData objFindData_2;

      objFindData_2 = new Win32API.Win32FindData();

      bool bResult = FindNextFile(hFindFile, ref objFindData_2);
      objFindData = new FindData(objFindData_2);

      return bResult;
    }
    #endregion


    #region GET SYSTEM METRICS


    [DllImport(Win32API.USER_DLL, EntryPoint="GetSystemMetrics")]
    private static extern int GetSystemMetrics(int iIndex);

    public static int GetSystemMetrics(SystemMetrics eSystemMetrics)
    {
      return Win32API.GetSystemMetrics((int)eSystemMetrics);
    }
    #endregion


    #region OTHER METHODS


    /// <summary>
    /// Only the -1 value is rejected, so IntPtr.Zero counts as valid here.
    /// </summary>
    public static bool IsValidHandle(IntPtr hHandle)
    {
      return (hHandle != (IntPtr)Win32API.INVALID_HANDLE_VALUE);
    }



    /// <summary>
    /// Time_t seconds since Jan 1, 1970
    /// </summary>
    private static System.DateTime C_BASE_DATE = new System.DateTime(1970, 1, 1, 0, 0, 0);

    /// <summary>
    /// Converts time_t seconds (number of seconds since midnight Jan 1, 1970) to .NET DateTime.
    /// </summary>
    /// <param name="time_t"></param>
    /// <returns></returns>
    public static System.DateTime GetDateTimeFromTimeT(uint time_t)
    {
      // Adds the seconds to C_BASE_DATE, so 3600 gives one hour after the base. The result's Kind
      // is unspecified.
      return Win32API.C_BASE_DATE.AddSeconds(time_t);
    }


    /// <summary>
    /// Converts time_t DateTime.
    /// </summary>
    /// <param name="time_t"></param>
    /// <returns></returns>
    public static uint GetTimeTFromDateTime(System.DateTime dtValue)
    {
      System.TimeSpan objSpan = (dtValue - Win32API.C_BASE_DATE);

      // The fractional part is truncated. A value 90.5 seconds after C_BASE_DATE gives 90.
      return ((uint)objSpan.TotalSeconds);
    }


    /// <summary>
    /// makes a long out of two words. In C++ it is a macro.
    /// </summary>
    /// <param name="lo">
    /// Low word value
    /// </param>
    /// <param name="hi">
    /// Hi word value
    /// </param>
    public static int MakeLong(int lo, int hi)
    {
      // Casting to short keeps only the low 16 bits of each argument. For lo 0x1234 and hi 0x0001
      // the result is 0x00011234. A hi above 0x7FFF sets the sign bit, so the result is negative.
      return ((short)lo & 0xffff) | (((short) hi) << 16);
    }

    #endregion


    #region Native import

    /// <summary>
    /// An lpSecurityAttributes of 0 passes no security descriptor.
    /// </summary>
    [DllImport(Win32API.DLL_PATH)]
    public static extern IntPtr CreateEvent(int lpSecurityAttributes, bool bManualReset, bool bInitialState, string lpName);

    [DllImport(Win32API.DLL_PATH)]
    public static extern bool ResetEvent(IntPtr hEvent);

    /// <summary>
    /// lpHandles is passed by reference, so the native call reads nCount handles starting at that
    /// address.
    /// </summary>
    [DllImport(Win32API.DLL_PATH)]
    public static extern int WaitForMultipleObjects(int nCount, ref IntPtr lpHandles, bool bWaitAll, uint dwMilliseconds);

    #endregion

  }
}
