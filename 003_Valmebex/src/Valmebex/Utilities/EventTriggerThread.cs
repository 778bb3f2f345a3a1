using System;
using System.Threading;

namespace Valmebex.Utilities
{
    /// <summary>
    /// Runs one delegate call on a dedicated new thread, so the caller does not wait for the
    /// handlers.
    /// </summary>
    public class EventTriggerThread
    {
		private readonly EventArgs m_eventArgs = null;
		private readonly object m_sender = null;
		private readonly Delegate m_delegate = null;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="a_delegate">delegate</param>
		/// <param name="sender">argument to the delegate</param>
		/// <param name="e">argument to the delegate</param>
		public EventTriggerThread(Delegate a_delegate, object sender, EventArgs e)
		{
			this.m_delegate = a_delegate;
			this.m_sender = sender;
			this.m_eventArgs= e;
		}
	
		/// <summary>
		/// emtry point of the thread.  allows the event trigger code to
		/// run on a different thread
		/// </summary>
		public void ThreadProc()
		{
			try
			{
				// DynamicInvoke passes (sender, e), so the delegate must take exactly those two
				// arguments.
				if(m_delegate != null)
					m_delegate.DynamicInvoke(new object[] {m_sender, m_eventArgs});
			}
			catch(Exception exp)
			{
				// Exceptions from the handler arrive wrapped by DynamicInvoke and only reach the
				// Debug output; the caller never sees them.
				System.Diagnostics.Debug.WriteLine(exp.ToString());
			}
		}

		/// <summary>
		/// trigger an event in a new thread, so the thread that calls
		/// this function will not suffer a performance penalty if
		/// the event being triggered has a lot of work to do
		/// </summary>
		public static void Trigger(Delegate a_delegate, object sender, EventArgs e)
		{
			// A null delegate starts no thread.
			if(a_delegate == null) return;
			
			EventTriggerThread inst = new EventTriggerThread(a_delegate, sender, e);

			// A new foreground thread is created for each call, so an unfinished handler keeps the
			// process alive.
			Thread ScanThread = new Thread(new ThreadStart(inst.ThreadProc));
			ScanThread.Name = "Event Trigger";
			ScanThread.Start();
		}
	}
}
