/*
 * Holds one continuous run of logged double readings. The run starts at DataStart, and each
 * reading is spaced by the owning LoggingFunction's DataInterval. A parallel array of filled flags
 * and two summary flags go with the readings. DataFinish, GetData, GetReadingContaining and
 * Intersect all turn times into reading positions by dividing elapsed seconds by that interval, so
 * the owner must be set once DataStart is set. Clone and the range getters build new blocks that
 * carry an owner. LoggedDataBlockList is an ArrayList typed to hold these blocks.
 */
using System;
using System.Collections;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using System.Resources;

using System.Xml.Serialization;

namespace DalleRex.CommonData
{
	public class LoggedDataBlock
	{
		/// <summary>
		/// Holds boxed doubles in time order. The indexer and every loop here cast each item to
		/// double, so storing any other type makes them throw InvalidCastException.
		/// </summary>
		public ArrayList DataReadings = new ArrayList();
		protected LoggingFunction m_objOwnerLoggingFunction;
		/// <summary>
		/// Per-reading flags. Clone and IsEqualTo only use them when the array length equals
		/// DataReadings.Count; otherwise they skip them.
		/// </summary>
		public bool[] m_bFilled = new bool[0];
		public bool m_bHasGaps = false;
		public bool m_bHasValues = false;
		/// <summary>
		/// Tick 0 falls in year 1, and DataFinish treats a year-1 start as a block with no data.
		/// </summary>
		public DateTime DataStart = new DateTime(0);

		protected LoggedDataBlock()
		{

		}

		public LoggedDataBlock(LoggingFunction objOwnerLoggingFunction)
		{
			m_objOwnerLoggingFunction = objOwnerLoggingFunction;
		}

		public override string ToString()
		{
			return this.GetType().Name + "{" + this.DataStart.ToString() + " - " + this.DataFinish.ToString() + " }";
		}

		/// <summary>
		/// Copies the readings and the two summary flags. The filled flags are copied only when
		/// their length matches the reading count; otherwise the copy's flags stay false. The copy
		/// is owned by the LoggingFunction passed in, not by this block's owner.
		/// </summary>
		public LoggedDataBlock Clone(LoggingFunction m_objOwnerLoggingFunction)
		{
			LoggedDataBlock ldb = new LoggedDataBlock();

			ldb.m_objOwnerLoggingFunction = m_objOwnerLoggingFunction;
			ldb.DataStart = new System.DateTime(this.DataStart.Ticks);
			ldb.m_bFilled = new bool[m_bFilled.Length];
			ldb.DataReadings = new ArrayList(DataReadings.Count);
			LoggedDataBlock objNewDataBlock = ldb;
			int iReading = 0;
			foreach (double reading in this.DataReadings) {
				objNewDataBlock.DataReadings.Add(reading);
				if (m_bFilled.Length == DataReadings.Count) {
					// If our filled array is the same length (usual case)
					// then we can avoid the per-object calculate (that's
					// quite expensive as the array list grows)
					objNewDataBlock.m_bFilled[iReading] = m_bFilled[iReading];
				}
				iReading++;
			}
			objNewDataBlock.m_bHasGaps = this.m_bHasGaps;
			objNewDataBlock.m_bHasValues = this.m_bHasValues;
			return objNewDataBlock;
		}

		public bool IsEqualTo(LoggedDataBlock loggedDataBlock)
		{
			bool bFilledLengthCheck = loggedDataBlock.m_bFilled.Length == this.m_bFilled.Length == true;

			if (loggedDataBlock.DataStart == this.DataStart && 
				loggedDataBlock.DataReadings.Count == this.DataReadings.Count && 
				bFilledLengthCheck == true &&
				loggedDataBlock.m_bHasValues == this.m_bHasValues &&
				loggedDataBlock.m_bHasGaps == this.m_bHasGaps)
			{
				int index = 0;
				// Per-reading flags are compared only when this block's flag array lines up with
				// its readings. The length check above ensures the other block's array is just as
				// long.
				bool bHasValue = (m_bFilled.Length == DataReadings.Count);

				foreach (double reading in this.DataReadings)
				{
					// The reading counts were checked equal above, so indexing the other block
					// cannot go out of range.
					if (reading != loggedDataBlock[index] || 
						bHasValue && this.m_bFilled[index] != loggedDataBlock.m_bFilled[index])
					{
						return false;
					}
					index++;
				}
				return true;
			}
			else
			{
				return false;
			}
		}
		public double this[int index]
		{
			get
			{
				return (double)DataReadings[index];
			}
		}

		public DateTime DataFinish
		{
			get
			{
				// Example: 10 readings at a 60 s interval give 600 - 1 = 599 s, so the block
				// finishes 599 s after DataStart.
				DateTime dataFinish = this.DataStart;
				if (dataFinish.Year > 1)
				{
					// There's some data
					int seconds = (int)((double)this.DataReadings.Count * this.m_objOwnerLoggingFunction.DataInterval.TotalSeconds) - 1;
					// With no readings the -1 would put the finish one second before the start, so
					// it is forced to 0.
					seconds = (this.DataReadings.Count == 0 ? 0 : seconds);
					dataFinish = dataFinish.AddSeconds(seconds);
				}
				return dataFinish;
			}
		}

		public LoggedDataBlock GetDataUpto(DateTime dateTime)
		{
			return GetData(dateTime, false);
		}
		public LoggedDataBlock GetDataFrom(DateTime dateTime)
		{
			return GetData(dateTime, true);
		}

		private LoggedDataBlock GetData(DateTime dateTime, bool bStartBlock)
		{
			LoggedDataBlock newBlock = null;

			// Returns null for any time outside DataStart..DataFinish, inclusive at both ends.
			if (dateTime < DataStart || dateTime > DataFinish)
			{
				// Error - not within range
				return newBlock;
			}
			
			// Work out the getting index
			int ind = (int)((dateTime - DataStart).TotalSeconds / m_objOwnerLoggingFunction.DataInterval.TotalSeconds);

			// Make the new block
			int count = (bStartBlock ? DataReadings.Count - ind : ind + 1);
			// Example: start 00:00, interval 60 s, 10 readings, time 00:02:30 gives ind 2. A
			// from-block then holds readings 2..9 (count 8) starting at 00:02:00, and an up-to
			// block holds readings 0..2 (count 3) starting at 00:00.
			newBlock = new LoggedDataBlock();
			// A "from" block starts at the start of reading ind, so its times stay on the source grid.
			newBlock.DataStart = (bStartBlock ? this.DataStart.AddTicks(ind * m_objOwnerLoggingFunction.DataInterval.Ticks) : this.DataStart);
            newBlock.m_objOwnerLoggingFunction = m_objOwnerLoggingFunction;
            // ArrayList.GetRange returns a view over this block's list, not a copy, so the new
            // block shares storage with this one.
            newBlock.DataReadings = this.DataReadings.GetRange(bStartBlock ? ind : 0, count);
			newBlock = (newBlock.DataReadings.Count > 0 ? newBlock : null);

			return newBlock;
		}

		public bool GetReadingContaining(DateTime dateTime, out double d)
		{
			d = 0;
			if (dateTime < DataStart || dateTime > DataFinish)
			{
				// Error - not within range
				return false;
			}
			// Steps interval-wide windows forward from DataStart until one contains the time, so
			// the cost grows with the reading's position.
			DateTime lower = new System.DateTime(DataStart.Ticks);
			DateTime upper = lower + m_objOwnerLoggingFunction.DataInterval;
			foreach (double currentReading in this.DataReadings)
			{
				// The lower bound is inclusive and the upper exclusive, so a time exactly on a
				// boundary matches the reading starting there.
				if (dateTime >= lower && dateTime < upper)
				{
					d = currentReading;
					return true;
				}
				lower = upper;
				upper = lower + m_objOwnerLoggingFunction.DataInterval;
			}
			return false;
		}

		/// <summary>
		/// True when the other block's start or finish falls inside this block, or this block's
		/// start falls inside the other block.
		/// </summary>
		public bool Intersect(LoggedDataBlock objLoggedDataBlock)
		{
			// Example: this block spans 00:00–09:59. Another block spanning 05:00–14:59 matches
			// the first test. One spanning 23:00–10:30 matches only the third test, because it
			// covers this block entirely.
			if (objLoggedDataBlock.DataStart >= DataStart && objLoggedDataBlock.DataStart <= DataFinish)
			{
				return true;
			}
			else if (objLoggedDataBlock.DataFinish >= DataStart && objLoggedDataBlock.DataFinish <= DataFinish)
			{
				return true;
			}
			else if (DataStart >= objLoggedDataBlock.DataStart && DataStart <= objLoggedDataBlock.DataFinish)
			{
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Hides the ArrayList members with typed versions. Code that holds the list through an
	/// ArrayList reference still reaches the untyped base members, which accept any object.
	/// </summary>
	class LoggedDataBlockList : ArrayList
	{
		public new LoggedDataBlock this[int index]
		{
			get
			{
				return (LoggedDataBlock)base[index];
			}
		}

		public new int Add(LoggedDataBlock objLoggedDataBlock)
		{
			return base.Add(objLoggedDataBlock);
		}

		public new void Insert(int index, LoggedDataBlock objLoggedDataBlock)
		{
			base.Insert(index, objLoggedDataBlock);
		}

		public new void Remove(LoggedDataBlock objLoggedDataBlock)
		{
			base.Remove(objLoggedDataBlock);
		}

		public new bool Contains(LoggedDataBlock objLoggedDataBlock)
		{
			return base.Contains(objLoggedDataBlock);
		}
	}
}
