using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Valmebex.Utilities; // resource manager

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Report a matching file has been found in the path
	/// </summary>
	public delegate void NewFileEventPoll(object sender, string astrFilename);


	/// <summary>
	/// FileWatchItemPoll uses polling instead of File notifications 
	/// </summary>
	public class FileWatchItemPoll
	{

		// watch name variables
		private string	mstrPath	= "";
		private bool	mbolStarted = false;
		private ListBox	mobjBox		= null;
		private System.Threading.Timer	mobjTimer	= null;
		private	ISynchronizeInvoke mobjMarshall = null;
		/// <summary>
		/// Milliseconds, default one minute. It is read only when Started turns true, so a change
		/// takes effect after a stop and a start.
		/// </summary>
		private int		mintInterval = 60000;
		private ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.CommonLib.Language", 
			System.Reflection.Assembly.GetExecutingAssembly());

		// file system interface variables
		private DirectoryInfo	m_objDir		= null;
		private FileInfo[]		m_objFiles		= null;
		private	string[]		mstrWilds;

		public event NewFileEventPoll			NewFileArrived;

		private	object mobjPayload = null;
		private string	mstrFilters = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public	FileWatchItemPoll()
		{
		}

		/// <summary>
		/// Stops the watch
		/// </summary>
		public void Dispose()
		{
			// Only stops the timer. The class does not implement IDisposable, so a using block
			// will not call this.
			Started	= false;
		}

		/// <summary>
		/// DEPRECIATED - output using event
		/// </summary>
		public ListBox Box
		{
			set{ mobjBox = value;}
		}


		/// <summary>
		/// Set the watch Path 
		/// </summary>
		public string Path
		{
			get{ return mstrPath;}
			set
			{ 
				// A missing folder is created. If that fails, the previous Path and directory are
				// kept and a localized error is thrown.
				if ( Directory.Exists(value) )
				{
					mstrPath			= value;
					m_objDir			= new DirectoryInfo(mstrPath);
				}
				else
				{
					try
					{
						m_objDir		= Directory.CreateDirectory(value);
						mstrPath		= value;
					}
					catch
					{
						throw new Exception(string.Format(Language.srPathNotFound, value));
					}
				}
			} // set
		} // path property

		/// <summary>
		/// Multiple extenstions must be separated by a semi-colon
		/// </summary>
		public string	Filters
		{
			get{ return mstrFilters;}
			set
			{ 
				mstrFilters				= value;
				// Unlike FileWatchItem, each part goes to GetFiles as its own wildcard, so
				// "*.txt;*.csv" runs two searches per poll. This must be set before the first
				// poll.
				mstrWilds				= value.Split(new char[]{';'}, 100);
			}
		}

		/// <summary>
		/// Time interval between checks
		/// </summary>
		public int Interval
		{
			get{ return mintInterval;}
			set{ mintInterval = value;}
		}

		/// <summary>
		/// Activate or Deactivate Watch 
		/// </summary>
		public bool Started
		{
			get{ return mbolStarted;}
			set
			{
				try
				{
					// don't look so hard if nothing has changed
					if ( mbolStarted == value )
						return;

					// update storage variable
					mbolStarted		= value;

					// setup the file watching internals
					if ( mbolStarted )
					{	
						TimerCallback	objCallback = new TimerCallback(TimerHandler);
						// The first poll runs one Interval after start, not at once. Callbacks
						// arrive on thread-pool threads.
						mobjTimer				= new System.Threading.Timer(objCallback, 
							null, mintInterval, mintInterval);
					}
					else
					{
						// A callback that is already running may still finish after the timer is
						// disposed.
						if ( mobjTimer != null )
						{
							mobjTimer.Dispose();
							mobjTimer				= null;
						}
					}
				} // try
				catch(Exception e)
				{
					// The timer rejects a negative interval other than -1, and that error surfaces
					// here with the interval in the message.
					throw new FileWatchItemPollException(string.Format("Started::set error interval {0}", mintInterval), e);
				}
			} // set
		} // Started property

		/// <summary>
		/// Subscriber responsibility - Publish a payload, such as a thread
		/// </summary>
		public object Payload
		{
			get{ return mobjPayload;}
			set{ mobjPayload = value;}
		}


		public ISynchronizeInvoke SynchronizingObject
		{
			get{ return mobjMarshall;}
			set{ mobjMarshall = value;}
		}

		/// <summary>
		/// For Matching eventing
		/// </summary>
		public void ExistingFiles()
		{
		}


		/// <summary>
		/// Main handler for the timer to trigger a poll for matching files
		/// </summary>
		private void HuntFiles()
		{			
			// Runs under the lock in TimerHandler, so a poll that outlasts Interval makes the next
			// callback wait instead of overlapping.
			try
			{
				// check for a subscriber 
				if ( NewFileArrived == null )
					return;

				// check for all the required setting loaded
				if ( mstrWilds.Length == 0 )
					throw new FileWatchItemPollException("No wildcard filter patterns have been setup");
				if ( mstrPath == "" )
					throw new FileWatchItemPollException("No watch path has been setup");

				// Every poll reports every matching file again, not only new ones. A subscriber
				// that does not move or delete handled files sees them once per Interval. A file
				// matching two wildcards is reported twice.
				foreach(string strWild in mstrWilds)
				{
					try
					{
						// do the directory
						m_objFiles		= m_objDir.GetFiles(strWild);

						// this interface notifies each file found with an event
						foreach(FileInfo objFile in m_objFiles)
						{
							MarshallFileArrived(this, objFile.FullName);	
						}

						// tip recommended to try and stop slow memory leak
						GC.Collect();
					}
					catch (Exception e)
					{
						throw new FileWatchItemPollException(string.Format("HuntFiles error with filter {0} and path {1}", 
							strWild, mstrPath), e);
					}

				} // foreach wildcard
			}
			catch(FileWatchItemPollException e)
			{
				// Passed on as is, so errors already wrapped per wildcard are not wrapped a second
				// time.
				throw e; // surface error rather than hid
			}
			catch (Exception e)
			{
				throw new FileWatchItemPollException("HuntFiles error", e);
			}
		} // method


		/// <summary>
		/// Receives callback from the timer to trigger next poll
		/// </summary>
		/// <param name="stateInfo"></param>
		private void TimerHandler(Object stateInfo)
		{ 
			// allow only one poll at a time
			lock (this)
			{
				// do hunt event; an error must not leave the thread-pool callback
				try
				{
					HuntFiles();
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine(e.ToString());
				}
			}
		}

		// state ojbect required to call function with multiple args e.g. Delegate.BeginInvoke
		private class FileArrivedState
		{
			public	object	Sender;
			public	string	Filename;

			public FileArrivedState(object aobjSender, string astrFilename)
			{
				Sender		= aobjSender;
				Filename	= astrFilename;
			}
		}

		/// <summary>
		/// Uses the WaitCallback Delegate to marshall the event back to 
		/// the client's thread on the SynchronisingObject
		/// </summary>
		/// <param name="aobjSender"></param>
		/// <param name="astrFilename"></param>
		private void MarshallFileArrived(object aobjSender, string astrFilename)
		{
			// state object
			FileArrivedState	objState = new FileArrivedState(aobjSender, astrFilename);

			if ( mobjMarshall != null )
			{
				// Invoke is synchronous, so the poll thread, still holding the lock, waits for
				// each handler to return on the client's thread.
				mobjMarshall.Invoke(new WaitCallback(RaiseMyEvent), new object[]{objState});
			}
			else
			{
				RaiseMyEvent(objState);
			}
		}

		private void RaiseMyEvent(object aobjState)
		{
			FileArrivedState	objState = (FileArrivedState) aobjState;
			
			if ( NewFileArrived != null )
				NewFileArrived(objState.Sender, objState.Filename);
		}
	}

	public class FileWatchItemPollException : ApplicationException
	{
		public	FileWatchItemPollException(string astrMessage) : base(astrMessage)
		{
			
		}

		public	FileWatchItemPollException(string astrMessage, Exception ainnerException) : base(astrMessage, ainnerException)
		{
			
		}
	}

}
