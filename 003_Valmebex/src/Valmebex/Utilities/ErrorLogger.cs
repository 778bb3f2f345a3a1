using System;
using System.Reflection;
using System.IO;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Summary description for ErrorLog.
	/// </summary>
	public class ErrorLogger
	{
		/// <summary>
		/// file location of where error logs should be stored.
		/// by default, it's the root of drive c: and the assembly file name
		/// followed by ErrorLog.txt
		/// </summary>
		public static string ERROR_LOG_FILENAME = "";
		/// <summary>
		/// is the error log to write to the debug window of visual studio?
		/// </summary>
		public static bool WRITE_TO_DEBUG_SCREEN = true;
		/// <summary>
		/// is the error log to write to a file somewhere?
		/// </summary>
		public static bool WRITE_TO_DEBUG_FILE = false;

		/// <summary>
		/// add a line to the error log file/debug window
		/// </summary>
		/// <param name="strMessage"></param>
		public static void LogError(string strMessage)
		{
			// The path is worked out once, on the first call, and cached in the public field, even
			// when file logging is off.
			if(ERROR_LOG_FILENAME.Length == 0)
			{
				// GetExecutingAssembly is this library, not the host program. For example,
				// C:\Tools\Viewer.dll gives c:\ViewerErrorLog.txt.
				ERROR_LOG_FILENAME = Assembly.GetExecutingAssembly().Location;

				int i = ERROR_LOG_FILENAME.LastIndexOf('.');
				ERROR_LOG_FILENAME = ERROR_LOG_FILENAME.Substring(0, i);

				i = ERROR_LOG_FILENAME.LastIndexOf( "\\" );
				ERROR_LOG_FILENAME = ERROR_LOG_FILENAME.Substring(i+1);

				ERROR_LOG_FILENAME = "c:\\" + ERROR_LOG_FILENAME + "ErrorLog.txt";
			}

			//log to the debug screen
			if(WRITE_TO_DEBUG_SCREEN)
				System.Diagnostics.Debug.WriteLine(strMessage);

			//log to a text file
			if(WRITE_TO_DEBUG_FILE)
			{
				// OpenOrCreate followed by a seek to the end appends to the file. FileShare.None
				// makes a concurrent writer fail with IOException.
				using(FileStream stream = File.Open(ERROR_LOG_FILENAME, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
				{
					stream.Seek(0, SeekOrigin.End);

					strMessage = DateTime.Now.ToString() + " - " + strMessage + "\n";
					// Each char is cast to a single byte, so only the low 8 bits of every UTF-16
					// character are written. Lines end with \n only.
					byte[] arrBytes = new byte[strMessage.Length];

					for(int i=0; i<arrBytes.Length; i++)
						arrBytes[i] = (byte) strMessage[i];

					stream.Write(arrBytes, 0, arrBytes.Length);
					stream.Close();
				}
			}
		}
		
		/// <summary>
		/// Call this from any utility code to ENABLE logging
		/// </summary>
		public static void Open()
		{
		}

		/// <summary>
		/// Call this from any utility code to DISABLE error logging
		/// </summary>
		public static void Close()
		{
		}

		/// <summary>
		/// Call this from any utility code - it will log an error, but don't
		/// call this function if you want logging off by default
		/// </summary>
		/// <param name="astrBuf"></param>
		public static void WriteLine( string astrBuf )
		{
		}

		public static void WriteException( Exception e )
		{
		}
	}
}
