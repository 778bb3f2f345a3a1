using System;
using System.Threading;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Creates a temporal flag to tell whether a timeout was reached or not
	/// </summary>
	public class TimeoutFlag: IDisposable
	{
		private System.Int64 mlngInterval = 1000;
		private System.Threading.Timer mobjTimer = null;
		private bool mbolStarted = false;
		/// <summary>
		/// Starts as reached, so a flag never started reads as already timed out.
		/// </summary>
		private bool mbolReached = true;

		/// <summary>
		/// Creates a timeoutFlag with default values
		/// </summary>
		public TimeoutFlag()
		{
			// An interval of -1 creates the timer disabled.
			SetupTimer(-1);
		}

		/// <summary>
		/// Creates a started timeoutFlag with the given timer interval
		/// </summary>
		public TimeoutFlag(System.Int64 alngInterval)
		{
			mlngInterval = alngInterval;
			SetupTimer(alngInterval);
			mbolStarted = true;
			mbolReached = false;
		}
		
		/// <summary>
		/// Get/Sets the interval, in milliseconds, until a timeout occurs
		/// </summary>
		public System.Int64 Interval
		{
			get{return mlngInterval;}
			// A new interval only applies when Started next becomes true.
			set{mlngInterval = value;}
		}

		/// <summary>
		/// Gets whether the interval period has been reached
		/// </summary>
		public bool Reached
		{
			get{return mbolReached;}
		}
		
	
		/// <summary>
		/// Gets or sets whether the interval has started
		/// </summary>
		public bool Started
		{
			get{return mbolStarted;}
			set 
			{
				if (mbolStarted != value)
				{
					// Any change of started state clears Reached; setting Started to true arms the
					// timer with the current Interval.
					mbolReached = false;
					mbolStarted = value;
					this.SetTimerState(mbolStarted);
				}
			}
		}
					
		#region IDisposable Members

		/// <summary>
		/// IDisposable.Dispose
		/// </summary>
		public void Dispose()
		{
			// After disposal Reached stays true and the timer is gone, so later state changes do
			// nothing.
			mobjTimer.Dispose();
			mobjTimer = null;
			mbolReached = true;
		}

		#endregion

		/// <summary>
		/// Sets up timer instance
		/// </summary>
		/// <param name="alngInterval">The timer interval</param>
		private void SetupTimer(System.Int64 alngInterval)
		{
			TimerCallback objCallback = new TimerCallback(TimerHandler);
			mobjTimer = new Timer(objCallback, null, alngInterval, alngInterval);
		}

		/// <summary>
		/// Starts or stops the timer
		/// </summary>
		/// <param name="abolSet">Whether to start or stop the interval</param>
		private void SetTimerState(bool abolSet)
		{
			System.Int64 lngSet = -1;
			if (abolSet)
				lngSet = mlngInterval;
			if (mobjTimer != null)
				mobjTimer.Change(lngSet, lngSet);
		}

		/// <summary>
		/// TimerHandler callback
		/// </summary>
		/// <param name="stateInfo">Expected, but unused</param>
		private void TimerHandler(object stateInfo)
		{
			// The lock keeps the three updates together against other code locking this instance.
			lock(this)
			{
				SetTimerState(false);
				mbolStarted = false;
				mbolReached = true;
			}
		}

	}
}
