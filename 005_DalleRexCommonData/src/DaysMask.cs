/*
 * Holds a yes/no flag for each of the seven weekdays in a Hashtable keyed by DayOfWeek. Mask
 * converts these flags to and from a seven-character string of '0' and '1', with Monday first. The
 * per-day setters mark the object dirty, and callers read or reset that mark through IsDirty.
 */
using System;
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for DaysMask.
	/// </summary>
	public class DaysMask
	{
		/// <summary>
		/// Seeds every day with false, so the getters' unboxing casts always find an entry.
		/// </summary>
		public DaysMask()
		{
			m_Days[DayOfWeek.Monday] = false;
			m_Days[DayOfWeek.Tuesday] = false;
			m_Days[DayOfWeek.Wednesday] = false;
			m_Days[DayOfWeek.Thursday] = false;
			m_Days[DayOfWeek.Friday] = false;
			m_Days[DayOfWeek.Saturday] = false;
			m_Days[DayOfWeek.Sunday] = false;
		}

		public string Mask
		{
			get 
			{
				// With Monday and Wednesday set, this gives "1010000".
				return string.Format("{0}{1}{2}{3}{4}{5}{6}", 
					(Monday ? 1 : 0),
					(Tuesday ? 1 : 0),
					(Wednesday ? 1 : 0),
					(Thursday ? 1 : 0),
					(Friday ? 1 : 0),
					(Saturday ? 1 : 0),
					(Sunday ? 1 : 0));
			}

			set
			{
				string str = value;
				// Only the first seven characters count, and any character other than '1' clears
				// its day. A shorter string leaves the later days as they were, so "11" sets
				// Monday and Tuesday only. A null value throws on str.Length, and unlike the
				// per-day setters this path leaves IsDirty unchanged.
				for (int iCount = 0; iCount < str.Length; iCount++)
				{
					char ch = str[iCount];
					switch (iCount)
					{
						case 0: m_Days[DayOfWeek.Monday] = ch.Equals('1'); break;
						case 1: m_Days[DayOfWeek.Tuesday] = ch.Equals('1'); break;
						case 2: m_Days[DayOfWeek.Wednesday] = ch.Equals('1'); break;
						case 3: m_Days[DayOfWeek.Thursday] = ch.Equals('1'); break;
						case 4: m_Days[DayOfWeek.Friday] = ch.Equals('1'); break;
						case 5: m_Days[DayOfWeek.Saturday] = ch.Equals('1'); break;
						case 6: m_Days[DayOfWeek.Sunday] = ch.Equals('1'); break;
					}
				}
			}
		}

		public bool Monday
		{
			get { return (Boolean) m_Days[DayOfWeek.Monday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Monday] = value; 
			}
		}

		public bool Tuesday
		{
			get { return (Boolean) m_Days[DayOfWeek.Tuesday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Tuesday] = value; 
			}
		}

		public bool Wednesday
		{
			get { return (Boolean) m_Days[DayOfWeek.Wednesday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Wednesday] = value; 
			}
		}

		public bool Thursday
		{
			get { return (Boolean) m_Days[DayOfWeek.Thursday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Thursday] = value; 
			}
		}

		public bool Friday
		{
			get { return (Boolean) m_Days[DayOfWeek.Friday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Friday] = value; 
			}
		}
		

		public bool Saturday
		{
			get { return (Boolean) m_Days[DayOfWeek.Saturday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Saturday] = value; 
			}
		}

		public bool Sunday
		{
			get { return (Boolean) m_Days[DayOfWeek.Sunday]; }
			set 
			{
				m_bDirty=true;
				m_Days[DayOfWeek.Sunday] = value; 
			}
		}
		

		/// <summary>
		/// Because the keys are DayOfWeek values, the enum's own numbering plays no part in the
		/// Mask order, which the switch and the format string fix.
		/// </summary>
		private Hashtable m_Days = new Hashtable();

		/// <summary>
		/// Each day setter sets this, and nothing in this class clears it, so callers reset it
		/// through IsDirty.
		/// </summary>
		bool m_bDirty = false;
		public bool IsDirty
		{
			get {return m_bDirty;}
			set {m_bDirty = value;}
		}

	}
}
