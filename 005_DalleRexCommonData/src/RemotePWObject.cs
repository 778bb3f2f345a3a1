/*
 * Represents a tree node whose data is fetched through a callback: Data, DataCollection and
 * ContainsData pass this node and a DataTypes value to the IRemoteCallback given at construction.
 * Each node appends itself to its parent's Children when it is built, and its long name is
 * prefixed, with "(R)" by default. The selected date range starts as the day before construction
 * and is kept within DataStart to DataEnd by the setters.
 */
using System;
using System.Collections;

namespace DalleRex.CommonData
{
    [Serializable]
	public class RemotePWObject : BasePWObject
	{
		#region / RemotePWObject /

		public RemotePWObject(
			IRemoteCallback callback, 
			ObjectType type,
			EventDataBlockTypes eventDataType, 
			string strName, 
			RemotePWObject parent,
			object dataSource) : this(callback, type, strName, parent, dataSource)
			{
				// Assigned after the five-argument constructor has run, so the node is already in
				// its parent's list at this point.
				m_EventDataBlockType = eventDataType;
			}

		public RemotePWObject(
			IRemoteCallback callback, 
			ObjectType type, 
			string strName, 
			RemotePWObject parent,
			object dataSource) : base(type, strName, parent)
		{
            m_DataSource = dataSource;

			m_Callback = callback;

			if (parent != null)
			{
				// The node is appended without sorting, unlike PWObject.Create.
				parent.Children.Add(this);
			}

		}

		#endregion / RemotePWObject /

		#region / LongName /

		protected override string GetLongName()
		{
			string name = base.GetLongName();

			// For example, a base name "Flow" with the default prefix gives "(R) Flow"; an empty
			// prefix still leaves a leading space.
			return m_LongNamePrefix + " " + name;
		}
		
		#endregion / LongName /
	
		#region / DataSource /
		
		public object DataSource
		{
			set{m_DataSource = value;}
			get{return m_DataSource;}
		}

		#endregion / DataSource /
		
		#region / LongNamePrefix /

		/// <summary>
		/// Gets/Sets the prefix of the long name ..eg "(R)"
		/// </summary>
		public string LongNamePrefix
		{
			get{return m_LongNamePrefix;}
			set{m_LongNamePrefix = value;}
		}

		#endregion / LongNamePrefix /
		
		#region / EventDataBlockType /

		/// <summary>
		/// Gets event data type - as specific as possible
		/// </summary>
		public EventDataBlockTypes EventDataBlockType 
		{
			get{return m_EventDataBlockType;}
		}

		#endregion / EventDataBlockType /
		
		#region / SelectedStartDate /

		public override DateTime SelectedDataStart
		{
			set
			{
				// A value outside DataStart to DataEnd is replaced by DataStart instead of being
				// rejected; with data from day 10 to day 20, setting day 25 stores day 10.
				if ((value < this.DataStart) || (value > this.DataEnd))
				{
					m_SelectedDateStart = DataStart;
				}
				else
				{
					m_SelectedDateStart = value;
				}
			}
			get{return m_SelectedDateStart;}
		}
    
		#endregion / SelectedStartDate /

		#region / SelectedEndDate /

		public override DateTime SelectedDataEnd
		{
			set
			{
                // An out-of-range end is replaced by DataEnd in the same way.
                if ((value < this.DataStart) || (value > this.DataEnd))
				{
					m_SelectedDateEnd = DataEnd;
				}
				else
				{
					m_SelectedDateEnd = value;
				}
			}
			get{return m_SelectedDateEnd;}
		}
    
		#endregion / SelectedEndDate /
		
		#region / Data /
		public object Data(DataTypes dataType)
		{
			return m_Callback.GetData(this, dataType);
		}

		#endregion / Data /

		#region / DataCollection /	
		public ArrayList DataCollection(DataTypes dataType)
		{
			return m_Callback.GetDataCollection(this, dataType);
		}

		#endregion / DataCollection /

		#region / ContainsData /	
		public bool ContainsData(DataTypes type)
		{
			return m_Callback.ContainsData(this, type);
		}

		#endregion / ContainsData /

		#region / PRIVATE VARIABLES /

		IRemoteCallback m_Callback = null;
		object m_DataSource = null;
		EventDataBlockTypes m_EventDataBlockType = EventDataBlockTypes.Unknown;
		/// <summary>
		/// These defaults are evaluated for each instance at creation, so the initial range is the
		/// 24 hours before the node was built.
		/// </summary>
		DateTime m_SelectedDateStart = DateTime.Now - new TimeSpan(1, 0, 0, 0, 0);
		DateTime m_SelectedDateEnd = DateTime.Now;
		string m_LongNamePrefix = "(R)";

		#endregion / PRIVATE VARIABLES /	
	}

}
