using System;
using DalleRex.CommonLib;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Tagged log of messages and errors, handed on to the application log.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Records a message under a tag.
		/// </summary>
		public static void Message(string tag, string text)
		{
			ApplicationLog.Instance.Message(DateTime.Now, tag, text);
		}

		/// <summary>
		/// Records an error text under a tag.
		/// </summary>
		public static void Error(string tag, string text)
		{
			ApplicationLog.Instance.Error(tag + ": " + text);
		}

		/// <summary>
		/// Records an exception under a tag.
		/// </summary>
		public static void Error(string tag, Exception exception)
		{
			Error(tag, exception == null ? "" : exception.ToString());
		}

		/// <summary>
		/// Records an error text and its exception under a tag.
		/// </summary>
		public static void Error(string tag, string text, Exception exception)
		{
			Error(tag, text + (exception == null ? "" : Environment.NewLine + exception));
		}
	}
}
