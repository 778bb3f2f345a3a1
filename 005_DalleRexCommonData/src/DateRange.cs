/*
 * Represents an inclusive span between two DateTime values and a distinct None instance marked by
 * m_bNone, with containment, overlap, in-place union and intersection. Default bounds come from a
 * DateTimePicker's MinDate and MaxDate, each moved one day inward, so a stored bound still fits in
 * the picker. Equality compares both ends plus the None flag after a shared null check. The string
 * properties show None from a localized resource and leave blank any end equal to
 * DateTime.MinValue.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Text;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for DateRange.
	/// This class takes into regard the limitations of DateTimePicker.
	/// This enables us to use the same ended result when we store a date in either
	/// a control or a database.EG: DateTimePicker.MinDate != System.DateTime.MinValue.
	/// </summary>
	public class DateRange
	{
		/// <summary>
		/// Every call returns the one shared instance, so changing it through Join or the public
		/// fields changes it for every holder.
		/// </summary>
		public static DateRange None() { return M_None; }
		public System.DateTime m_Start = DateRange.GetMinDateTime();
		public System.DateTime m_End = DateRange.GetMinDateTime();
		bool m_bNone = false;

		public DateRange (System.DateTime start, System.DateTime end)
		{
			m_Start = start;
			m_End = end;
		}

		public static DateTime GetMinDateTime()
		{
			return DateRange.M_MinDateTime;
		}
		
		public static DateTime GetMaxDateTime()
		{
			return DateRange.M_MaxDateTime;
		}

		/// <summary>
		/// Used only to build M_None; the flag keeps it unequal to an ordinary range that has the
		/// same ends.
		/// </summary>
		private DateRange()
		{
			m_bNone = true;
		}

		#region Standard Operators
		#region Standard Methods
		public override bool Equals(object obj) 
		{
			return this == (obj as DateRange);
		}
		public override int GetHashCode()
		{
			return m_Start.GetHashCode() * m_End.GetHashCode();
		}
		#endregion

		#region Standard Operators
		public static bool operator != (DateRange x, DateRange y)
		{
			return !(x == y);
		}

		public static bool operator == (DateRange x, DateRange y)
		{
			// NullEquality settles the null cases first: both null gives true and one null gives
			// false; only when both are non-null does bDone come back true and the fields get
			// compared.
			bool bDone = false;
			bool bEqualityResult = DateRange.NullEquality(x, y, ref bDone);
			
			if (bDone)
			{
				bEqualityResult = x.m_Start == y.m_Start && 
					x.m_End == y.m_End &&
					x.m_bNone == y.m_bNone;
			}
				
			return bEqualityResult;
		}
		#endregion
		#endregion

		/// <summary>
		/// Both ends are inclusive, so a range from day 1 to day 5 includes day 5 itself.
		/// </summary>
		public bool Includes(System.DateTime dateTime)
		{
			return (dateTime >= m_Start && dateTime <= m_End);
		}

		public bool Includes(DateRange currentDateRange)
		{
			return ( Includes( currentDateRange.m_Start ) 
				&& Includes( currentDateRange.m_End ) );
		}

		/// <summary>
		/// Ranges that only touch count as overlapping: day 1–5 and day 5–9 overlap because 5 &gt;=
		/// 5.
		/// </summary>
		public bool Overlaps(DateRange range)
		{
			return    (this.m_End >= range.m_Start 
				&& this.m_Start <= range.m_End)
				||
				(range.m_End >= this.m_Start && range.m_Start <= this.m_End);
		}

		public bool isEqualTo(DateRange dateRange)
		{
			return this == dateRange;
		}

		/// <summary>
		/// Widens this range in place to the union when the two overlap, so day 1–5 joined with day
		/// 3–9 becomes day 1–9; otherwise it returns false and leaves this range unchanged.
		/// </summary>
		public bool Join(DateRange range)
		{
			if (this.Overlaps(range))
			{
				if (range.m_Start < m_Start)
					m_Start = range.m_Start;
				if (range.m_End > m_End)
					m_End = range.m_End;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Builds a new range from the later start and the earlier end, so day 1–5 and day 3–9 give
		/// day 3–5; returns null when the ranges do not overlap.
		/// </summary>
		public DateRange Smallest(DateRange dateRange)
		{
			if (!Overlaps(dateRange))
			{
				return null;
			}
			else
			{
				DateRange newRange = 
					new DateRange((m_Start > dateRange.m_Start ? m_Start : dateRange.m_Start), 
					(m_End < dateRange.m_End ? m_End : dateRange.m_End));

				return newRange;
			}
		}

		/// <summary>
		/// If either objects are null then they both have to be null.
		/// </summary>
		public static bool NullEquality(object x, object y, ref bool bNeedsFurtherTesting)
		{
			// isNull
			System.Boolean isNull_X = (x == null);
			System.Boolean isNull_Y = (y == null);

			bNeedsFurtherTesting = (!isNull_X && !isNull_Y);

			return (isNull_X == isNull_Y);
		}
		/// <summary>
		/// Static initializers run in textual order, so this runs before M_MinDateTime is set and
		/// the instance initializers read DateTime.MinValue for both ends.
		/// </summary>
		private static DateRange M_None = new DateRange();

		public override string ToString()
		{
			return this.GetType().Name + "{" + RangeString + "}";
		}

		static System.Resources.ResourceManager M_ResourceManager = new ResourceManager("DalleRex.CommonData.Language",
				System.Reflection.Assembly.GetExecutingAssembly());

		/// <summary>
		/// Creating a DateTimePicker here means the first use of the class constructs a Windows
		/// Forms control.
		/// </summary>
		static System.DateTime M_MinDateTime = new DateTimePicker().MinDate.AddDays(1);
		static System.DateTime M_MaxDateTime = new DateTimePicker().MaxDate.AddDays(-1);

		public string RangeString
		{
			get
			{
				string str;
				if (m_bNone)
				{
					str = M_ResourceManager.GetString("srNone");
				}
				else
				{
					// An end equal to DateTime.MinValue shows as empty, so a range with only its
					// end set reads " - " followed by the end.
					str = (m_Start!=System.DateTime.MinValue ? m_Start.ToString() : "") + 
						" - " + 
						(m_End!=System.DateTime.MinValue ? m_End.ToString() : "");
				}
				return str; 
			}
		}

		public string StartString
		{
			get
			{
				string str;
				if (m_bNone)
				{
					str = M_ResourceManager.GetString("srNone");
				}
				else
				{
					str = m_Start!=System.DateTime.MinValue ? m_Start.ToString() : "";
				}
				return str; 
			}
		}

	}
}
