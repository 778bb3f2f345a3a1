using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Helper class that enables progress bars to be controlled 
	/// throughout the program. Can update and abort progress.
	/// </summary>
	public class PWProgressBar
	{
		/// <summary>
		/// With no bar attached, progress is kept here instead, so callers can still read back what
		/// they set.
		/// </summary>
		private ProgressBar mobjBar = null;
		private int mintProgress = 0;
		private bool mbolAborted = false;
		private Cursor mobjSaveCursor = null;

		/// <summary>Default constructor, use dummy bar</summary>
		public PWProgressBar() : this(null)
		{
		}
     
		/// <summary>
		/// Overloaded constructor will create a new instance of the class and initialize
		/// it to use a progress bar on the passed form.
		/// </summary>
		/// <param name="aobjBar">Progress bar to use for progress completion.</param>
		public PWProgressBar(ProgressBar aobjBar)
		{
			mobjBar = aobjBar;

			Init();
		}

		/// <summary>
		/// Controls busy cursor display. Setting true preserves current cursor and 
		/// show an hour glass, setting false restores original cursor.
		/// </summary>
		public bool CursorBusy
		{
			set
			{
				if(value)
				{
					// The cursor is saved on every true, so setting true twice without a false in
					// between loses the first cursor.
					mobjSaveCursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
				}
				else
					if(mobjSaveCursor != null)
					{
						// Restore happens only once; a second false does nothing because the saved
						// cursor has been cleared.
						Cursor.Current = mobjSaveCursor;
						mobjSaveCursor = null;
					}
			}
		}
    
		/// <summary>
		/// Updates the current position of the progress bar on screen, and returns this value.
		/// This is synonymous to updating the <c>Value</c> property in OLE progress bars, but
		/// also used to return current value.
		/// </summary>
		public int Progress
		{
			get
			{
				if ( mobjBar != null )
					return mobjBar.Value;
				else
					return mintProgress;
			}
			set
			{
				if ( mobjBar != null )
				{
					// Values outside 0..100 are dropped silently for a real bar, matching the
					// range set in Init, while the dummy stores any value.
					if ( (value >= 0) && (value <= 100) )
						mobjBar.Value = value;
				}
				else
					mintProgress = value;
                
			}
		}
    
		/// <summary>
		/// Indicates if the progress bar was aborted
		/// </summary>
		public bool HasAborted
		{
			get{return mbolAborted;}
		}
    
		/// <summary>
		/// Aborts progress variables, can be reset to continue progress.
		/// </summary>
		public bool Abort
		{
			get{return mbolAborted;}
			set
			{
				mbolAborted = value;
			}
		}
    
		/// <summary>
		/// Basic service method to update whatever is doing the progress. This
		/// can be called periodically to update progress on screen. This method
		/// should also give user input priority over processing, checking for
		/// button clicks.
		/// </summary>
		public void Service()
		{
			// Pumps pending window messages so an Abort button click can set the flag during a
			// long loop; handlers may run re-entrantly here.
			Application.DoEvents();
		}
    
		/// <summary>
		/// Reinitializes variables and resets the progress bar to its original
		/// position for a fresh start.
		/// </summary>
		public void Init()
		{
			mintProgress = 0;
			mbolAborted = false;

			if ( mobjBar != null )
			{
				// Value is reset before the range is set, so 0 is already valid for any earlier
				// Minimum and Maximum.
				mobjBar.Value = 0;
				mobjBar.Maximum = 100;
				mobjBar.Minimum = 0;
			}
		}

    
	}
}
