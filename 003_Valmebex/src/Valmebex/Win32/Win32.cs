/*
 * Declares Win32 interop values: flag enums for access rights, file attributes, sharing and menu
 * items, a creation disposition choice, native status codes, and the OVERLAPPED and
 * security-attribute structures. Nothing here runs; the types only give names and native layouts
 * to values passed to or read back from Windows calls.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Valmebex.Win32;

namespace Valmebex.Win32
{
	#region constants

	/// <summary>
	/// Backed by long because Read is 0x80000000, which is above int's maximum of 0x7FFFFFFF.
	/// </summary>
	[Flags]
	public enum GenericRights : long
	{
		Read		 = 0x80000000L,
		Write        = 0x40000000L,
		Execute      = 0x20000000L,
		All          = 0x10000000L,
	};

	/// <summary>
	/// Not flags: a caller picks exactly one of the values 1 to 5.
	/// </summary>
	public enum CreationDisposition : int
	{
		CreateNew        = 1,
		CreateAlways     = 2,
		OpenExisting     = 3,
		OpenAlways       = 4,
		TruncateExisting = 5,
	}

	/// <summary>
	/// None is zero and combines with nothing, while FileFlagOverlapped sits in a high bit far from
	/// the attribute bits below it.
	/// </summary>
	[Flags]
	public enum FileAttributes : int
	{
        None         = 0x00000000,
		ReadOnly     = 0x00000001,
		Hidden       = 0x00000002,
		System       = 0x00000004,
		Directory    = 0x00000010,
		Archive      = 0x00000020,
		Encrypted    = 0x00000040,
		Normal       = 0x00000080,
		Temporary    = 0x00000100,
        SparseFile	 = 0x00000200 ,
        ReparsePoint = 0x00000400 ,
        Compressed   = 0x00000800 ,
        Offline      = 0x00001000 ,
        NotContentIndexed = 0x00002000 ,
        FileFlagOverlapped = 0x40000000,
	}

	[Flags]
	public enum ShareMode : int
	{
		Read        = 0x1,
		Write       = 0x2,
		Delete      = 0x4,
	}
	#endregion

	#region structures
	/// <summary>
	/// Sequential layout keeps the native field order. Offset and OffsetHigh split a 64-bit
	/// position, so 0x100000010 becomes OffsetHigh 1 and Offset 0x10.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct OVERLAPPED 
	{
	   public UIntPtr Internal; 
	   public UIntPtr InternalHigh; 
	   public uint Offset;
	   public uint OffsetHigh;
	   public IntPtr hEvent;
	}

	/// <summary>
	/// There is no StructLayout attribute, but C# structs are sequential by default, and bool
	/// marshals as a four-byte Win32 BOOL.
	/// </summary>
	public struct SecurityAttributes
	{
		public uint Length;
		public IntPtr SecurityDescriptor;
		public bool bInheritHandle;
	};
	#endregion

	#region contants
	/// <summary>
	/// Backed by uint so that codes with the top bit set, such as 0xC0000005, fit.
	/// </summary>
	internal enum Status: uint
	{
		Wait0				= 0x0000,
		AbandonedWait0		= 0x0080,
		UserAPC				= 0x00C0,
		TimeOut				= 0x0102,
		Pending				= 0x0103,
		SegmentNotification    = 0x40000005,
		GuardPageViolation     = 0x80000001,
		DataTypeMisalignment   = 0x80000002,
		Breakpoint             = 0x80000003,
		SingleStep             = 0x80000004,

		// Win32 status codes
		AccessViolation		= 0xC0000005,
		InPageError			= 0xC0000006,
		InvalidHandle			= 0xC0000008,
		NoMemory               = 0xC0000017,
		IllegalInstruction     = 0xC000001D,
		NoncontinuableException = 0xC0000025,
		InvalidDisposition     = 0xC0000026,
		ArrayBoundsExceeded    = 0xC000008C,
		FloatDenormalOperand   = 0xC000008D,
		FloatDivideByZero      = 0xC000008E,
		FloatEnexactResult     = 0xC000008F,
		FloatInvalidOperation  = 0xC0000090,
		FloatOverflow          = 0xC0000091,
		FloatStackCheck        = 0xC0000092,
		FloatUnderflow         = 0xC0000093,
		IntegerDivideByZero    = 0xC0000094,
		IntegerOverflow        = 0xC0000095,
		PrivilegedInstruction  = 0xC0000096,
		StackOverflow          = 0xC00000FD,
		ControlCExit           = 0xC000013A,
		FloatMultipleFaults	= 0xC00002B4,
		FloatMultipleTraps		= 0xC00002B5,
		IllegalVLMReference	= 0xC00002C0,
	}
	#endregion

	/// <summary>
	/// Several names share one value: MF_INSERT, MF_BYCOMMAND and MF_STRING are all 0, and MF_HELP
	/// equals MF_RIGHTJUSTIFY. ToString therefore cannot tell them apart, and the zero members only
	/// name the absence of their opposite bit.
	/// </summary>
	[Flags]
	public enum MenuFlags
	{

		MF_INSERT	= 0x00000000,
		MF_CHANGE	= 0x00000080,
		MF_APPEND	= 0x00000100,
		MF_DELETE	= 0x00000200,
		MF_REMOVE	= 0x00001000,

		MF_BYCOMMAND = 0x00000000,
		MF_BYPOSITION = 0x00000400,

		MF_SEPARATOR = 0x00000800,

		MF_ENABLED = 0x00000000,
		MF_GRAYED = 0x00000001,
		MF_DISABLED = 0x00000002,

		MF_UNCHECKED = 0x00000000,
		MF_CHECKED = 0x00000008,
		MF_USECHECKBITMAPS = 0x00000200,

		MF_STRING = 0x00000000,
		MF_BITMAP = 0x00000004,
		MF_OWNERDRAW = 0x00000100,

		MF_POPUP = 0x00000010,
		MF_MENUBARBREAK = 0x00000020,
		MF_MENUBREAK = 0x00000040,

		MF_UNHILITE = 0x00000000,
		MF_HILITE = 0x00000080,

		MF_DEFAULT = 0x00001000,
		MF_SYSMENU = 0x00002000,
		MF_HELP = 0x00004000,
		MF_RIGHTJUSTIFY = 0x00004000,

		MF_MOUSESELECT = 0x00008000,
		MF_END = 0x00000080

	}

}
