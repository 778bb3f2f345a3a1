using System;
using System.Collections;

namespace DalleRex.CommonData
{
    [Serializable]
    public abstract class BasePWObject : IComparable
    {
        /// <summary>
        /// The parent of this node.
        /// 
        /// BasePWObject
        ///     |- Group
        ///         |- SubGroup
        ///             |- site
        /// </summary>
        public BasePWObject Parent
        {
            get
            {
                return m_Parent;
            }
            // Moves this node from its current parent's children, if it has a parent, to the new
            // parent's.
            set
            {
                if (m_Parent != null)
                    m_Parent.Children.Remove(this);
                m_Parent = value;
                m_Parent.Children.Add(this);
            }
        }
        public ObjectType DataObjectType
        {
            get { return m_DataType; }
        }

        /// <summary>
        /// Gets or sets the "sub data object type" property.
        /// 
        /// e.g.  For a file File = BasePWObjectType.LoggedData
        ///     subDataObjectType = SLILogObjectType
        /// </summary>
        public ObjectType SubDataObjectType
        {
            get
            {
                return m_SubDataType;
            }
            set
            {
                m_SubDataType = value;
            }
        }


        #region DoD section
        public string Notes
        {
            get { return m_Notes; }
            set { m_Notes = value; }
        }
        public DateTime DataStart
        {
            get { return m_DataStart; }
            set { m_DataStart = value; }
        }
        public DateTime DataEnd
        {
            get { return m_DataEnd; }
            set { m_DataEnd = value; }
        }

        /// <summary>
        /// Sets or Gets the start DateTime for the currently selected data list
        /// </summary>
        abstract public DateTime SelectedDataStart { get; set; }
        /// <summary>
        /// Sets or Gets the end DateTime for the currently selected data list
        /// </summary>
        abstract public DateTime SelectedDataEnd { get; set; }

        #endregion

        string m_Notes;

        public virtual string ToolTipText
        {
            get
            {
                switch (DataObjectType)
                {

                    case ObjectType.Site:
                        // "DeltaSeries" is shown as its localized name; any other family is shown
                        // as stored.
                        string logger = LoggerFamily.Equals("DeltaSeries") ? Language.srDeltaSeries : LoggerFamily;
                        string toolText = string.Format("{0} {1}", logger, Name);
                        if (!string.IsNullOrEmpty(PhoneNumber))
                        {
                            toolText += string.Format("\r\n {0}\t : {1}", Language.srMob, PhoneNumber);
                        }
                        if (!string.IsNullOrEmpty(SiteID))
                        {
                            toolText += string.Format("\r\n {0}\t : {1}", Language.srSiteID, SiteID);
                        }
                        if (!string.IsNullOrEmpty(SerialNumber))
                        {
                            toolText += string.Format("\r\n {0}\t : {1}", Language.srSerial, SerialNumber);
                        }
                        return toolText;
                    default:
                        return Name;
                }
            }
        }
        /// <summary>
        /// A friendly string that represents the object type
        /// </summary>
        public string DataObjectTypeDesc
        {
            get
            {
                string sDesc = "";
                // Types not listed here, such as SignalTest or Unknown, give an empty string.
                switch (this.DataObjectType)
                {
                    case ObjectType.Root:
                        sDesc = "Root";
                        break;
                    case ObjectType.Group:
                        sDesc = "Group";
                        break;
                    case ObjectType.SubGroup:
                        sDesc = "Sub Group";
                        break;
                    case ObjectType.Site:
                        sDesc = "Site";
                        break;
                    case ObjectType.LoggedData:
                        sDesc = "Logged Data";
                        break;
                    case ObjectType.SetupData:
                        sDesc = "Setup Data";
                        break;
                    case ObjectType.EventData:
                        sDesc = "Event Data";
                        break;
                }

                return sDesc;
            }
        }
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
        public string Path
        {
            get
            {
                string path = "";
                BasePWObject node = this.Parent;
                // Builds the path from the nearest parent up to the root, so the root comes first
                // and the result ends in a backslash. Ancestors above SubGroup in the enum order
                // show their own name; Root, Group and SubGroup show only their type label, for
                // example "Root\Group\".
                while (node != null)
                {
                    path = string.Format("{0}\\{1}", (node.DataObjectType > ObjectType.SubGroup)
                        ? node.Name
                        : node.DataObjectTypeDesc, path);
                    node = node.Parent;
                }

                return path;
            }
        }
		public string FullName
		{
			get {
                string path = Path;
				return path + Name;
			}
		}
        public string LongName
        {
            get { return GetLongName(); }
        }

        public string LoggerFamily
        {
            get { return m_LoggerFamily; }
            set { m_LoggerFamily = value; }
        }
        public string PhoneNumber
        {
            get { return m_phoneNumber; }
            set { m_phoneNumber = value; }
        }
        public string SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }
        public string SiteID
        {
            get { return m_SiteID; }
            set { m_SiteID = value; }
        }

        string m_LoggerFamily = "";
        string m_phoneNumber = "";

        BasePWObject m_Parent = null;
        ObjectType m_DataType = ObjectType.Unknown;
        ObjectType m_SubDataType = ObjectType.Unknown;
        string m_strName = "";

        /// <summary>
        /// System.Collections.ArrayList of BasePWObject's
        /// </summary>
        protected System.Collections.ArrayList m_Children = null;
        /// <summary>
        /// System.Collections.ArrayList of BasePWObject's
        /// </summary>
        public System.Collections.ArrayList Children
        {
            get
            {
                if (m_Children == null)
                    m_Children = new System.Collections.ArrayList();
                return m_Children;
            }
            set
            {
                m_Children = value;
            }
        }

        /// <summary>
        /// Is this node to be shown as being expnaded in the tree
        /// </summary>
        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set { m_IsExpanded = value; }
        }

        bool m_IsExpanded = false;

        /// <summary>
        /// The first date of the first page of stored data
        /// </summary>
        System.DateTime m_DataStart = new System.DateTime();
        /// <summary>
        /// The last date of the last page of stored data
        /// </summary>
        System.DateTime m_DataEnd = new System.DateTime();

        string m_SerialNumber = string.Empty;
        string m_SiteID = string.Empty;

        /// <summary>
        /// Public domain comparison event.  
        /// </summary>
        public delegate int CompareEventHandler(BasePWObject objPWObject1, BasePWObject objPWObject2);
        /// <summary>
        /// If implemented then sorting lists of BasePWObjects is taken care of my the client code
        /// </summary>
        public static event CompareEventHandler CompareEvent;

        /// <summary>
        /// The parent link is set here without adding this object to the parent's children; the
        /// caller must do that.
        /// </summary>
        protected BasePWObject(ObjectType a_enuObjectType, string a_strName, BasePWObject a_objParentPWObject)
        {
            m_DataType = a_enuObjectType;
            m_strName = a_strName;
            m_Parent = a_objParentPWObject;
        }

        public BasePWObject GetAssociatedSite()
        {
            BasePWObject site = null;

            // Relies on the ObjectType order, where the data types follow Site. Only one level up
            // is checked.
            if (DataObjectType > ObjectType.Site) // i.e. SetupData, LoggedData or EventData
                site = Parent;
            else if (DataObjectType == ObjectType.Site)
                site = this;

            return site;
        }

        public override string ToString()
        {
            return Name;
        }

        public int CompareTo(object obj)
        {
            // When a CompareEvent handler is attached it decides all sorting; otherwise objects
            // are ordered by Name. The fallback throws if obj is not a BasePWObject.
            return CompareEvent != null ? CompareEvent(this, obj as BasePWObject) : ToString().CompareTo(((BasePWObject)obj).ToString());
        }

        protected virtual string GetLongName()
        {
            string name = Name;
            if (DataObjectType > ObjectType.Site)
                name = string.Format("{0} - {1}", Parent.Name, name);
            return name;
        }

        /// <summary>
        /// Recursively search the child hierachy for the presence of the provided node.
        /// Will search any group or subgroup that is contained by this node.
        /// </summary>
        /// <param name="child">the node to find returns true if found, false otherwise</param>
        public bool ChildExists(BasePWObject child)
        {
            foreach(BasePWObject node in Children)
            {
                // Checks reference identity, unlike BaseNode.ChildExists, which uses Equals.
                if (node == child)
                {
                    return true;
                }
                if (node.ChildExists(child))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
