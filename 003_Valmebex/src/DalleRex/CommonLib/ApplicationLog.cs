using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for ApplicationLog.
	/// </summary>
	public class ApplicationLog
	{
		// Simple class to remember the returned messages
		private class AppLogMessage
		{
			private DateTime	m_dtTime;
			private string		m_Message = "";
			private string		m_Type = "";
			public AppLogMessage(DateTime time, string type, string msg)
			{
				m_dtTime = time;
				m_Type = type;
				m_Message = msg;
			}

			public DateTime Time
			{
				get { return m_dtTime; }
			}
			public string Type
			{
				get { return m_Type; }
			}
			public string Message
			{
				get { return m_Message; }
			}
			public override string ToString()
			{
				if (Type.Length > 0)
				{
					return string.Format("{0}\t{1}\t{2}", Time.ToString(), Type, Message);
				}
				else
					return string.Format("{0}\t{1}", Time.ToString(), Message);
			}

		}
		// Invocation delegate
		public delegate void NewMessageArrivedDel(string type, DateTime time, string message);
		public event NewMessageArrivedDel NewMessageArrived;

        // Debug file extension
        private const string m_strExt = "log";
        // Debug file name filter
        private const string m_strFilter = "*.log";
        // App Config file debug section
        private const string m_strConfigSection = "Application Log";
        private const string m_strConfigLocation = "Loctation";

        private string m_strLocation = @"\Valmebex\Log";
		private string m_strFile = "";

		// Instance of the debug class
		private static ApplicationLog m_Log = new ApplicationLog();
		// List of messages we put to you
		private ArrayList m_Messages = new ArrayList();
		// Writer for the debug output
		private TextWriter m_File;
		// What is the new date
		private DateTime m_dtFileDate;
		// Thread for logging
		private Thread m_MsgThread = null;


		// Maximum number of log files to keep. The oldest logs will be deleted first
		private int m_nMaxLogFiles = 5;
		
		// File watcher
		private FileSystemWatcher m_FileWatcher;

		private bool m_ConsoleDump = false;
		private bool m_Initialised = false;

		public static ReaderWriterLock LogFileLock = new ReaderWriterLock();
		// Constructor for the debug wrapper. 
		private ApplicationLog()
		{
		}
		//
		// Create a new log file for today.
        private void Init()
        {
            m_dtFileDate = DateTime.Now;
            m_strFile = FileName();

            if (!Directory.Exists(m_strLocation))
            {
                Directory.CreateDirectory(m_strLocation);
            }
            //
            //	Watch for new files being create so we can clear the old ones
            //
            m_FileWatcher = new FileSystemWatcher(m_strLocation, m_strFilter);
            m_FileWatcher.Created += new FileSystemEventHandler(m_FileWatcher_Created);
            m_FileWatcher.EnableRaisingEvents = true;

            m_Initialised = true;
        }
		/// <summary>
		/// Singleton Accessor
		/// </summary>
		public static ApplicationLog Instance
		{
			get { return m_Log; }
		}
		/// <summary>
		/// If we should dump debug to the console also
		/// </summary>
		public bool ConsoleDump
		{
			get { return m_ConsoleDump; }
			set { m_ConsoleDump = value; }
		}
		/// <summary>
		/// Returns or sets the root to the debug log files.
		/// </summary>
		public string Location
		{
			get { return m_strLocation; }
			set {	
				m_strLocation = value;
				Init();
				Debug.WriteLine(@"Logging to : "+m_strFile);
				if (ConsoleDump)
				{
					Console.WriteLine(@"Logging to : "+m_strFile);
					Debug.WriteLine(@"Logging to : "+m_strFile);
				}
			}
		}
		/// <summary>
		/// The number of app logs we should write before recycling the oldest.
		/// This is so the user's hard drive does not fill up with log files
		/// </summary>
		public int MaxLogFiles
		{
			get { return m_nMaxLogFiles; }
			set { m_nMaxLogFiles = value; }
		}
		/// <summary>
		/// Generates today's file name
		/// </summary>
		/// <returns>The appropriate file name</returns>
		private string FileName()
		{
			string file = Path.Combine(Location, m_dtFileDate.ToLongDateString());
			return Path.ChangeExtension(file, m_strExt);
		}
		/// <summary>
		/// Opens the log file and locks all other access until we are finished writing to it
		/// </summary>
		private void Open()
		{
			lock (this)
			{
#if	DEBUG
				LogFileLock.AcquireWriterLock(10000);
				m_File = new StreamWriter(m_strFile, true);
#endif
				PurgeFiles();
			}
		}
		//
		// New file created
		//
		private void m_FileWatcher_Created(object sender, FileSystemEventArgs e)
		{
			PurgeFiles();
		}

		/// <summary>
		/// This function deletes the oldest logs
		/// </summary>
		private void PurgeFiles()
		{
			//
			// Delete all files other than the one we just created
			//
			try
			{
				ArrayList FileList = new ArrayList();

				foreach (string FileName in Directory.GetFiles(Location, m_strFilter))
				{
					if (String.Compare(FileName, m_strFile) != 0)
					{
						// We are going to sort all the files based on creation time so we can delete the
						// oldest files.

						// This is a bit of a ghastly sorting algorithm but the quantities of file should be small
						bool blInserted = false; 
						FileInfo Info = new FileInfo(FileName);
						for (int i = 0; i < FileList.Count; i++)
						{
							if (Info.CreationTime < ((FileInfo)FileList[i]).CreationTime)
							{
								FileList.Insert(i, Info);
								blInserted = true;
								break;
							}
						}
						// It the file is later than any found so far then it fels on the end
						if (!blInserted) FileList.Add(Info);
					}
				}
				// If we have more files than we should then delete from the top of the list
				if (FileList.Count > MaxLogFiles)
				{
					// Delete the oldest ones up until the max number of files remains
					for (int i = 0; i <= FileList.Count - MaxLogFiles; i++)
						File.Delete(((FileInfo)FileList[i]).FullName);
				}
			}
			catch
			{
				// Seems to be some issues with the refresh rate of the dir watcher
				// so accessing the file info throws every now and then
			}
		}
		/// <summary>
		/// Retrieves the list strings for items in the list
		/// </summary>
		/// <param name="nTotalMessages">How many items we want to retrieve. -1 gets you all of todays present messages</param>
		/// <returns></returns>
		public ArrayList MessageList(int nTotalMessages)
		{
			ArrayList Messages = new ArrayList();
			lock (this)
			{
				TextReader Reader = null;
				try
				{
					if (File.Exists(m_strFile))
					{
#if	DEBUG
						LogFileLock.AcquireReaderLock(10000);
						Reader = new StreamReader(m_strFile, true);
#endif
						string strData;
						while ((strData = Reader.ReadLine()) != null)
							Messages.Add(strData);
						// If there are more messages than we need, remove the earliest few
						while (nTotalMessages >= 0 && Messages.Count > nTotalMessages)
							Messages.RemoveAt(0);
					}
				}
				catch
				{
				}
				finally
				{
					if (Reader != null)
					{
						Reader.Close();
						LogFileLock.ReleaseReaderLock();
					}
				}
			}
			return Messages;
		}
		/// <summary>
		/// General version of error logger
		/// </summary>
		/// <param name="ex"></param>
		public void Error(Exception ex)
		{
			try
			{
				string Message = ex.Message;
				if (ex.TargetSite != null)
				{
					Message += "\r\n" + ex.TargetSite.ReflectedType.Name + "."
						+ ex.TargetSite.Name + ";\r\n";
				}
				Message += ex.Source + "\r\n";
				if ( ex.GetType() != null )
				{
					Message += ex.GetType().ToString();
				}
				Error(Message);
			}
			catch (Exception loggingEx) { Debug.WriteLine(loggingEx.Message); }
		}
		/// <summary>
		/// Records an error
		/// </summary>
		/// <param name="msg">The error message</param>
		public void Error(string msg)
		{
			Message(DateTime.Now, "Error", msg);
		}
		/// <summary>
		/// Records the details of a exception thrown by your application
		/// </summary>
		/// <param name="time">What time it happened</param>
		/// <param name="ex">The exception</param>
		/// <param name="parent">Optionally you can specify the page, user control or object
		/// that the exception was thrown by</param>
		public void Error(DateTime dtTime, Exception ex, object parent)
		{
			string msg = ex.Message;
			if (parent != null)
			{
				msg += " " + parent.ToString();
			}
			msg += "\r\n" + 
				ex.TargetSite.ReflectedType.Name + 
				"." +
				ex.TargetSite.Name + 
				";\r\n";
			msg += ex.Source + "\r\n";
			msg += ex.GetType().ToString() + "\r\n";
			msg += ex.StackTrace;
			Message(dtTime, "EXCEPTION", msg);
		}
		/// <summary>
		/// Records a debug message in the profile log. This function is not
		/// compiled in release mode
		/// </summary>
		/// <param name="dtTime">The time this message was generated</param>
		/// <param name="strMessage">The message to log</param>
		public void Message(DateTime dtTime, string strType, string strMessage)
		{
#if	DEBUG
			lock (m_Messages)
			{
				if (!m_Initialised)
					Init();
                    
				m_Messages.Add(new AppLogMessage(dtTime, strType, strMessage));

				if (m_MsgThread == null)
				{
					// Start the appropiate thread
					m_MsgThread = new Thread(new ThreadStart(ProcessMessageProc));
					m_MsgThread.Start();
				}
			}
#endif
		}
		/// <summary>
		/// Writes all uncommitted logged messages 
		/// </summary>
		private void ProcessMessageProc()
		{
			while (m_Messages.Count > 0)
			{
				// Get and remove the next message
				object msg;
				lock (m_Messages)
				{
					msg = m_Messages[0];
					m_Messages.RemoveAt(0);
				}
				if (msg is AppLogMessage)
				{
					Log((AppLogMessage)msg);                    
				}
			}
			// Close the file if opened
			lock (m_MsgThread)
			{
				if (m_File != null)
				{
					m_File.Close();
#if DEBUG
					LogFileLock.ReleaseWriterLock();
#endif
					m_File = null;
				}
				m_MsgThread = null;
			}
		}
		/// <summary>
		/// Does the writing to the logging stream
		/// </summary>
		/// <param name="msg"></param>
		private void Log(AppLogMessage msg)
		{
			try
			{
				if (NewMessageArrived != null)
					NewMessageArrived(msg.Type, msg.Time, msg.Message);
				//
				//	The day has changed. Perform log management
				//
				if (m_dtFileDate.Date != DateTime.Now.Date)
				{
					m_dtFileDate = DateTime.Now;
					m_strFile = FileName();
					if (m_File != null) 
					{
						m_File.Close();
#if DEBUG
						LogFileLock.ReleaseWriterLock();
#endif
						m_File = null;
					}
				}
				// open the file
				if (m_File == null)
				{
					Open();
				}
				// Format a string
				string strOut = msg.ToString();
				// Write to file
				m_File.WriteLine(strOut);
				// Write to console if required
				if (ConsoleDump)
				{
					Console.WriteLine(strOut);
					Debug.WriteLine(strOut);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.Message);
			}
		}
	}
}
