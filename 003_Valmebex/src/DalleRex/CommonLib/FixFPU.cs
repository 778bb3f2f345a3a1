using System.Runtime.InteropServices;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Part of the solution to reset the FPU to C default even if you 
	/// are using a fortran DLL
	/// </summary>
	public class FixFPU
	{
		private static int mintTestCode = 0;
		public const int _RC_NEAR = 0x00000;
		public const int _PC_53 = 0x10000;
		public const int _EM_INVALID = 0x00010;
		public const int _EM_UNDERFLOW = 0x00002;
		public const int _EM_ZERODIVIDE = 0x00008;
		public const int _EM_OVERFLOW = 0x00004;
		public const int _EM_INEXACT = 0x00001;
		public const int _EM_DENORMAL = 0x80000;
		/// <summary>
		/// Sums to 0x9001F: round to nearest, 53-bit precision, and every exception flag named here
		/// masked.
		/// </summary>
		public const int _CW_DEFAULT = ( _RC_NEAR + _PC_53 + _EM_INVALID + _EM_DENORMAL + _EM_ZERODIVIDE + _EM_OVERFLOW + _EM_UNDERFLOW + _EM_INEXACT );

		/* The typical call for in Microsoft VC++ sets them both to somewhere
		   in the range 0x00000 - 0xfffff.               */
		[DllImport("msvcr70.dll", CallingConvention=CallingConvention.Cdecl) ]
			public static extern int _controlfp(int n, int mask);

		public static void ResetFPU()
		{
			// The mask 0xFFFFF lets every control bit take its value from _CW_DEFAULT. The call
			// needs msvcr70.dll at run time, or it throws DllNotFoundException.
			_controlfp (_CW_DEFAULT, 0x000fffff);
		}

		#region Properties

		/// <summary>
		/// Allow a test code be set
		/// </summary>
		public int TestCode{ get{ return mintTestCode;} set{ mintTestCode = value;}}

		#endregion
	}
}
