using System;
using System.IO;
using System.Threading;
using NewFileEvent = DalleRex.CommonLib.NewFileEventPoll;

namespace DalleRex.CommonLib
{

	/// <summary>
	/// FileWatchItem is based on System.IO.FileSystemWatcher and adds filters for several extensions
	/// as well as marshalling of the new file event to the SynchronizingObject.
	/// </summary>
	public class FileWatchItem : FileSystemWatcher
	{

    // use default Delegate
    public event NewFileEvent				NewFileArrived;

		private	object mobjPayload = null;
		private string	mstrFilters = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public	FileWatchItem()
		{
			// we want to see when files are created
			NotifyFilter	= NotifyFilters.FileName | NotifyFilters.DirectoryName |
							  NotifyFilters.LastWrite | NotifyFilters.LastAccess;

			// Only Created is hooked, so files that are renamed or rewritten in place never raise
			// NewFileArrived.
			Created			+= new FileSystemEventHandler(OnChanged);
			Filter			= "*.*";
		}

		/// <summary>
		/// Subscriber responsibility - Publish a payload, such as a thread
		/// </summary>
		public object Payload
		{
			get{ return mobjPayload;}
			set{ mobjPayload = value;}
		}

		/// <summary>
		/// Finds all of the files that exist in the path that match the Filter, and notifies via 
		/// the NewFileArrived event.
		/// </summary>
		public void ExistingFiles()
		{
			// Matches against Filter. With several extensions set, Filter is "*.*", so each
			// file in Path is also checked against the extension list.
			DirectoryInfo	objDir		= new DirectoryInfo(Path);
			FileInfo[]		objFiles	= objDir.GetFiles(Filter);

			foreach(FileInfo objFile in objFiles)
			{
				if ( NewFileArrived != null && ExtensionMatches(objFile.Name) )
					NewFileArrived(this, objFile.FullName);
			}
		}

		private bool ExtensionMatches(string astrName)
		{
			if ( mstrFilters == "" )
				return true;
			string	strThis = System.IO.Path.GetExtension(astrName).ToUpper();
			foreach(string strOther in mstrFilters.Split(new char[]{';'}, 100))
				if ( System.IO.Path.GetExtension(strOther).ToUpper() == strThis )
					return true;
			return false;
		}

		/// <summary>
		/// Multiple extenstions must be separated by a semi-colon
		/// </summary>
		public string	Filters
		{
			get{ return mstrFilters;}
			set
			{ 
				// One pattern goes to the native Filter. Several, e.g. "*.txt;*.csv", set Filter
				// to "*.*" and keep the list for OnChanged to match by extension. At most 100
				// parts are made; anything past the 99th separator stays in the last part.
				string[] objPatterns = value.Split(new char[]{';'}, 100);

				if ( objPatterns.Length == 1 )
				{
					mstrFilters		= "";
					Filter			= value;
				}
				else
				{
					mstrFilters		= value;
					Filter			= "*.*";
				}
			}
		}

		/// <summary>
		/// Alias for EnableRaisingEvents
		/// </summary>
		public bool Started
		{
			get{ return EnableRaisingEvents;}
			set{ EnableRaisingEvents = value;}
		}

		private void OnChanged(object source, FileSystemEventArgs e)
		{
			// check there is a subscriber otherwise there is no point
			if ( NewFileArrived == null )
				return; // no point on going on
			
			bool	bolFilterOk	= true;
			string	strName		= e.FullPath;
			FileInfo	objFile		= new FileInfo(strName);

			FileAttributes objAtts;
			try
			{
				objAtts = objFile.Attributes;
			}
			catch ( IOException )
			{
				return; // file is no longer there
			}

			// ignore directories 
			if ( (objAtts & FileAttributes.Directory) > 0 )
				return; // ignore directories

			// check to see if we have a filter setting
			if ( mstrFilters != "" )
			{
				string[]	objFilters = mstrFilters.Split(new char[]{';'}, 100);

				if ( objFilters.Length != 0 )
				{
					bolFilterOk = false; // we actually have filters

					// extract the extension of this file
					string	strFilterThis = System.IO.Path.GetExtension(strName).ToUpper();

					// compare to see if we have a match
					foreach(string strFilterOther in objFilters)
					{
						string	strFilter = System.IO.Path.GetExtension(strFilterOther).ToUpper();
						if ( strFilter == strFilterThis )
						{
							bolFilterOk = true;
							break;
						}
					}
				} // if objects.length
			} // if filters set

			if ( bolFilterOk )
				MarshallNewFileArrived(this, strName);
		}

		// state ojbect required to call function with multiple args e.g. Delegate.BeginInvoke
		private class NewFileState
		{
			public	object	Sender;
			public	string	Filename;

			public NewFileState(object aobjSender, string astrFilename)
			{
				Sender		= aobjSender;
				Filename	= astrFilename;
			}
		}

		private void MarshallNewFileArrived(object aobjSender, string astrFilename)
		{
			// check there is a subscriber
			if ( NewFileArrived != null )
			{
				// do we need to marshall the even back to a specific thread
				// by having a delegate (link) to the Form we can marshall the event back to the Form
				if ( SynchronizingObject != null )
				{
					NewFileState		objState	= new NewFileState(aobjSender, astrFilename);
					// Invoke blocks the watcher thread until the handler finishes on the
					// synchronizing thread. The state object carries sender and name through the
					// single-argument WaitCallback.
					SynchronizingObject.Invoke(new WaitCallback(RaiseMyEvent), new object[]{objState});
				}
				else
					NewFileArrived(this, astrFilename);
			}
		}

		private void RaiseMyEvent(object aobjState)
		{
			NewFileState	objState = (NewFileState) aobjState;
			
			if ( NewFileArrived != null )
				NewFileArrived(objState.Sender, objState.Filename);
		}
	}
}
