/*
 * Signals a settings change that ConfigFile refuses, carrying a message and an optional inner
 * cause.
 */
using System;


namespace Valmebex.Utilities
{
	public class ConfigFileException : System.ApplicationException
	{

		public ConfigFileException(string strMessage) : base(strMessage)
		{
		}
		public ConfigFileException(string strMessage, Exception innerException) : base(strMessage, innerException)
		{
		}
	}
}
