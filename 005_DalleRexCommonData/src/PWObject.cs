/*
 * Models a tree of logger objects, from root and groups down to sites, logging functions and data
 * leaves, for tree and map code. Create builds a node and inserts it into its parent's Children in
 * sorted order. Select, SelectChild and RecurseObjects walk the tree downward, and GetObjectOfType
 * walks it upward. Setting SelectedDataStart or SelectedDataEnd on a node copies the value to
 * every node below it through RecurseObjects. Site coordinates are loaded from and saved to
 * sections under the first LoggerConfig element of an XML document, and GetMapCentre, CanMap and
 * CanDragToMap base their answers on them. PWObjectNodeSorter orders tree-view nodes by object
 * type, then by name.
 */
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
    [Serializable]
    public class PWObject : BasePWObject
    {
        /// <summary>
        /// Static, so one value is shared by every PWObject in the process.
        /// </summary>
        public static bool M_bIsDalleRex = false;


        #region NESTED TYPES

        public delegate void OnEventDelegate(PWObject pwObject, EventData eventData);

        public delegate void OnDragStartDelegate(PWObject pwObject);

        public delegate void OnLoggerClickDel(PWObject pwObject);

        /// <summary>
        /// Visitor used by RecurseObjects: returning a non-null PWObject stops the walk and becomes
        /// its result, and returning null lets the walk continue to the children.
        /// </summary>
        public delegate PWObject RecurseObjectsHandler(PWObject a_objPWObject, object a_objData);

        #endregion NESTED TYPES

        #region PUBLIC DATA MEMBERS

        /// <summary>
        /// Holds the nodes that Select walks in place of m_Children when derived sites are
        /// requested; a logging function uses its parent's list instead of its own.
        /// </summary>
        public ArrayList m_ForwardDerivedSites = new ArrayList();

        public ArrayList m_BackwardDerivedSites = new ArrayList();

        #endregion PUBLIC DATA MEMBERS

        #region PROPERTIES

        public string Location
        {
            get;
            set;
        }

        public PWObject ReferencedParent
        {
            get;
            set;
        }
        public List<PWObject> ReferencedChildren
        {
            get;
            private set;
        }
        public bool IsReferenced
        {
            get { return ReferencedParent != null; }
        }
        public bool HasReferencedChildren
        {
            get { return ReferencedChildren.Count > 0; }
        }

        #endregion PROPERTIES

        #region PUBLIC METHODS
        public event OnEventDelegate OnEvent;

        /// <summary>
        /// Raises OnEvent with this node as the sender; the null check makes the call do nothing
        /// when no handler is subscribed.
        /// </summary>
        public void CallOnEvent(EventData eventData)
        {
            if (OnEvent != null)
            {
                OnEvent(this, eventData);
            }
        }


        /// <summary>
        /// These events are static, so their handlers are shared by all nodes and stay attached
        /// until removed; CallOnDragStart and CallOnLoggerClicked raise them and do nothing when no
        /// handler is subscribed.
        /// </summary>
        public static event OnDragStartDelegate OnDragStart;
        public static event OnLoggerClickDel OnLoggerClicked;

        public static void CallOnLoggerClicked(PWObject pwObject)
        {
            if (OnLoggerClicked != null)
            {
                OnLoggerClicked(pwObject);
            }
        }

        public static void CallOnDragStart(PWObject pwObject)
        {
            if (OnDragStart != null)
            {
                OnDragStart(pwObject);
            }
        }

        /// <summary>
        /// The stored point drives map behaviour: CanDragToMap requires it to be null, CanMap,
        /// GetMappedLoggers and ToolTipText read it, and OnSave writes or removes its section.
        /// Passing null unplaces the node.
        /// </summary>
        public void SetCoordinates(ValmebexPoint point)
        {
            m_Cordinates = point;
        }
        public ValmebexPoint GetCoordinates()
        {
            return m_Cordinates;
        }
        /// <summary>
        /// Created on first read, so the getter never returns null; the setter accepts null, and
        /// the next read then creates a fresh empty dictionary.
        /// </summary>
        public Valmebex.Utilities.GenericDictionary CustomValues
        {
            get
            {
                if (m_CustomValues == null)
                    m_CustomValues = new Valmebex.Utilities.GenericDictionary();
                return m_CustomValues;
            }
            set { m_CustomValues = value; }
        }


        /// <summary>
        /// Determines whether this object is from a derived site.
        /// </summary>
        /// <returns>
        /// 	<c>True</c> if the parent is a derived site; otherwise, <c>False</c>.
        /// </returns>
        public bool IsFromDerivedSite()
        {
            // The cast gives null when the parent is missing or is not a PWObject, and both cases
            // return false.
            PWObject Parent = this.Parent as PWObject;
            return Parent != null && Parent.IsDerivedSite;
        }

        /// <summary>
        /// Determines whether [is this object a site].
        /// </summary>
        /// <returns>
        /// 	<c>True</c> if [is this object a site]; otherwise, <c>False</c>.
        /// </returns>
        public bool IsSite()
        {
            return DataObjectType == ObjectType.Site;
        }

        /// <summary>
        /// Determines whether [is this object a logging function].
        /// </summary>
        /// <returns>
        /// 	<c>True</c> if [is this object a logging function]; otherwise, <c>False</c>.
        /// </returns>
        public bool IsLoggingFunction()
        {
            return DataObjectType == ObjectType.LoggedData;
        }

        /// <summary>
        /// Determines whether [is this object a leaf node].
        /// </summary>
        /// <returns>
        /// 	<c>True</c> if [is this object a leaf node]; otherwise, <c>False</c>.
        /// </returns>
        public bool IsLeafNode()
        {
            // Setup, logged and event data nodes count as leaves; every other type may have
            // children.
            return DataObjectType == ObjectType.SetupData || DataObjectType == ObjectType.LoggedData || DataObjectType == ObjectType.EventData;
        }
        /// <summary>
        /// gets filename used for derived site xml file
        /// </summary>
        public static string GetDerivedSiteFileName(string name)
        {
            // For example, "North" gives "North.DerivedSite.xml"; the name is used exactly as
            // passed.
            return name + ".DerivedSite.xml";
        }
        #endregion PUBLIC METHODS

        #region PROTECTED METHODS

        public override string ToolTipText
        {
            get
            {
                // Adds the coordinates' text on a new line only when the node has been placed;
                // otherwise the base text is returned unchanged.
                string strText = base.ToolTipText;

                if (GetCoordinates() != null)
                {
                    strText += "\n" + GetCoordinates().ToString();
                }

                return strText;

            }
        }

        #endregion PROTECTED METHODS


        #region PROTECTED FIELDS
        /// <summary>
        /// the constructor
        /// </summary>
        /// <param name="a_enuObjectType"></param>
        /// <param name="a_strName"></param>
        /// <param name="a_objParentPWObject"></param>
        protected PWObject(ObjectType a_enuObjectType, String a_strName, PWObject a_objParentPWObject)
            : base(a_enuObjectType, a_strName, a_objParentPWObject)
        {
            // Created here, so every node starts with an empty list that is never null;
            // HasReferencedChildren reads Count without a check.
            ReferencedChildren = new List<PWObject>();
        }
        /// <summary>
        /// Read by IsFromDerivedSite on the parent, and used by CanDragToMap and CanMap to exclude
        /// derived sites.
        /// </summary>
        private bool m_bIsDerivedSite = false;
        private Valmebex.Utilities.GenericDictionary m_CustomValues = null;


        #endregion PROTECTED FIELDS

        #region PROPERTIES

        public bool IsDerivedSite
        {
            get { return m_bIsDerivedSite; }
            set { m_bIsDerivedSite = value; }
        }

        #endregion PROPERTIES


        #region PUBLIC METHODS

        #region / SelectedDataStart /

        public override DateTime SelectedDataStart
        {
            get { return m_dtSelectedDataStart; }
            set
            {
                m_dtSelectedDataStart = value;
                // Stores the value, then visits this node and every descendant.
                // SetSelectedDataStart copies this node's value into each one, and because it
                // returns null the walk never stops early. The first visit is this node itself,
                // which gets its own value written back.
                RecurseObjects(SetSelectedDataStart, this);
            }
        }

        #endregion / SelectedDataStart /

        #region / SelectedDataEnd /

        public override DateTime SelectedDataEnd
        {
            get { return m_dtSelectedDataEnd; }
            set
            {
                m_dtSelectedDataEnd = value;
                // Uses the same propagation as SelectedDataStart, applied to the end of the range.
                RecurseObjects(SetSelectedDataEnd, this);
            }
        }

        #endregion / SelectedDataEnd /

        #region / Create /

        /// <summary>
        /// Creates a PWObject.
        /// </summary>
        /// <param name="a_enuObjectType"></param>
        /// <param name="a_strName"></param>
        /// <param name="a_objParentPWObject"></param>
        public static PWObject Create(ObjectType a_enuObjectType, String a_strName,
            PWObject a_objParentPWObject)
        {
            // Nodes built through this overload start collapsed.
            return Create(a_enuObjectType, a_strName, a_objParentPWObject, false);
        }


        /// <summary>
        /// Creates a PWObject and adds it to its parent.
        /// </summary>
        /// <param name="a_enuObjectType"></param>
        /// <param name="a_strName"></param>
        /// <param name="a_objParentPWObject"></param>
        public static PWObject Create(ObjectType a_enuObjectType, String a_strName,
            PWObject a_objParentPWObject, bool isExpanded)
        {
            PWObject pwObject = new PWObject(a_enuObjectType, a_strName, a_objParentPWObject) { IsExpanded = isExpanded };

            if (pwObject.Parent != null)
            {
                // The parent's Children is re-sorted after each insertion, so siblings stay
                // ordered after every Create; RemotePWObject's constructor only appends.
                pwObject.Parent.Children.Add(pwObject);
                pwObject.Parent.Children.Sort();
            }

            return pwObject;
        }

        #endregion / Constructor /

        #endregion PUBLIC METHODS

        #region PROTECTED METHODS

        /// <summary>
        /// Starts the upward search at this node.
        /// </summary>
        public PWObject GetObjectOfType(object[] types)
        {
            return GetObjectOfType(this, types);
        }

        /// <summary>
        /// Nodes are identified by FullName, so two separate instances with the same full name
        /// compare equal; null is never equal.
        /// </summary>
        public bool IsEqualTo(PWObject pwObject)
        {
            if (pwObject == null)
                return false;
            return FullName == pwObject.FullName;
        }

        /// <summary>
        /// Tests pwObject itself first, then each parent in turn, and returns the first node whose
        /// DataObjectType is in types. It returns null once a parent is null or is not a PWObject.
        /// Every element of types must be an ObjectType, because the foreach casts each one. For
        /// example, if a node's type is not listed but its parent's type is, the parent is
        /// returned.
        /// </summary>
        public PWObject GetObjectOfType(PWObject pwObject, Object[] types)
        {
            if (pwObject == null)
                return null;


            foreach (ObjectType type in types)
            {
                if (pwObject.DataObjectType == type)
                {
                    return pwObject;
                }
            }

            return GetObjectOfType(pwObject.Parent as PWObject, types);
           
        }

        #endregion PROTECTED METHODS



        /// <summary>
        /// Uses the same FullName that IsEqualTo compares.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }

        public PWObject Clone()
        {
            // MemberwiseClone is shallow: the copy shares the child and derived-site lists,
            // ReferencedChildren, custom values, coordinates and OnEvent subscribers with the
            // original.
            PWObject obj = (PWObject)this.MemberwiseClone();

            return obj;
        }
        /// <summary>
        /// Selects the specified predicate
        /// </summary>
        /// <param name="Predicate">The predicate.</param>
        /// <returns></returns>
        /// 

        public delegate bool PredicateDelegate(PWObject pwObject);

        /// <summary>
        /// Tests this node first, then collects matches depth-first in pre-order through
        /// SelectChildren. With bDerivedSites false it walks m_Children; with true it walks the
        /// derived-site lists instead.
        /// </summary>
        public List<PWObject> Select(PredicateDelegate Predicate, bool bDerivedSites)
        {
            List<PWObject> list = new List<PWObject>();
            if (Predicate(this))
            {
                list.Add(this);
            }

            SelectChildren(Predicate, bDerivedSites, list);

            return list;
        }

        /// <summary>
        /// Checks only the direct children, in list order; the first match wins, and null means
        /// nothing matched.
        /// </summary>
        public PWObject SelectChild(PredicateDelegate Predicate)
        {
            foreach (PWObject child in m_Children)
            {
                if (Predicate(child))
                {
                    return child;
                }
            }

            return null;
        }


        private void SelectChildren(PredicateDelegate Predicate, bool bDerivedSites, List<PWObject> list)
        {
            // With bDerivedSites true, a logging function walks its parent's m_ForwardDerivedSites
            // and any other node walks its own; with false, the normal m_Children list is used.
            // Each child then applies the same rule recursively.
            ArrayList children = (bDerivedSites) ? (IsLoggingFunction()) ? (Parent as PWObject).m_ForwardDerivedSites : m_ForwardDerivedSites : m_Children;

            foreach (PWObject child in children)
            {
                if (Predicate(child))
                {
                    // Contains keeps each node at most once in the result even if it is reached
                    // again; each check is a linear scan of the list.
                    if (!list.Contains(child))
                    {
                        list.Add(child);
                    }
                }

                // Recursion continues into every child whether or not the child matched, so a
                // group that does not match still yields any matching sites below it.
                child.SelectChildren(Predicate, bDerivedSites, list);
            }
        }



        /// <summary>
        /// Visits nodes depth-first in pre-order: the handler sees this node before its children.
        /// The first non-null handler result is passed straight back up through every level. Null
        /// means the handler returned null for every node.
        /// </summary>
        public PWObject RecurseObjects(RecurseObjectsHandler OnRecurseObjectsHandler, object a_objData)
        {
            PWObject objRetrievedObject = null;

            objRetrievedObject = OnRecurseObjectsHandler(this, a_objData);

            if (objRetrievedObject == null)
            {
                // A node with no child list is treated as a leaf.
                if (m_Children != null)
                {
                    foreach (PWObject child in m_Children)
                    {
                        objRetrievedObject = child.RecurseObjects(OnRecurseObjectsHandler, a_objData);

                        if (objRetrievedObject != null)
                        {
                            break;
                        }
                    }
                }
            }

            return objRetrievedObject;
        }


        /// <summary>
        /// Sets the selected data start.
        /// </summary>
        /// <param name="a_objPWObject">The a_obj PW object.</param>
        /// <param name="a_objOriginatingPWObject">The a_obj originating PW object.</param>
        /// <returns></returns>
        private PWObject SetSelectedDataStart(PWObject a_objPWObject, object a_objOriginatingPWObject)
        {
            // The node that started the walk arrives as the data argument; returning null keeps
            // RecurseObjects visiting every node.
            a_objPWObject.m_dtSelectedDataStart = (a_objOriginatingPWObject as PWObject).SelectedDataStart;

            return null;
        }

        /// <summary>
        /// Sets the selected data end.
        /// </summary>
        /// <param name="a_objPWObject">The a_obj PW object.</param>
        /// <param name="a_objOriginatingPWObject">The a_obj originating PW object.</param>
        /// <returns></returns>
        private PWObject SetSelectedDataEnd(PWObject a_objPWObject, object a_objOriginatingPWObject)
        {
            a_objPWObject.m_dtSelectedDataEnd = (a_objOriginatingPWObject as PWObject).SelectedDataEnd;

            return null;
        }

        /// <summary>
        /// Updates the selected child dates.
        /// </summary>
        public void UpdateSelectedChildDates()
        {
            // Assigning each property to itself runs its setter, which pushes this node's current
            // range down to every descendant.
            SelectedDataStart = SelectedDataStart;
            SelectedDataEnd = SelectedDataEnd;
        }

        /// <summary>
        /// Tick 0 equals DateTime.MinValue, which these fields hold until a range is set.
        /// </summary>
        private DateTime m_dtSelectedDataStart = new DateTime(0);
        private DateTime m_dtSelectedDataEnd = new DateTime(0);
        private ValmebexPoint m_Cordinates = null;


        public void OnLoad(XmlDocument xmlDocument)
        {
            // Only site nodes read coordinates; nodes of other types keep their current
            // m_Cordinates.
            if (DataObjectType == ObjectType.Site)
            {
                m_Cordinates = ValmebexPoint.OnLoad(xmlDocument);
            }
        }
        public void OnSave(XmlDocument xmlDocument)
        {
            if (m_Cordinates != null)
            {
                m_Cordinates.OnSave(xmlDocument);
            }
            else
            {
                // When there are no coordinates, the point's section is deleted from LoggerConfig,
                // so a previously saved position is not loaded again.
                RemoveSiteProperty(xmlDocument, ValmebexPoint.M_ConfigSectionName);
            }
        }
        /// <summary>
        /// Loads the properties.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="bAttributes">if set to <c>true</c> [b attributes].</param>
        /// <returns></returns>
        public static Dictionary<string, string> LoadProperties(XmlDocument doc, string sectionName, bool bAttributes)
        {
            List<Dictionary<string, string>> props = PWObject.BaseLoadProperties(doc, sectionName, bAttributes);

            // Returns only the first matching section's dictionary, or null when the document has
            // no element with that tag.
            return (props != null) ? props[0] : null;
        }
        /// <summary>
        /// Does a base load
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="bAttributes">if set to <c>true</c> [b attributes].</param>
        /// <returns></returns>
        public static List<Dictionary<string, string>> BaseLoadProperties(XmlDocument doc, string sectionName, bool bAttributes)
        {
            // GetElementsByTagName searches the whole document, but values are then read only from
            // the direct children of the first LoggerConfig element.
            XmlNodeList list = doc.GetElementsByTagName(sectionName);

            if (list == null || list.Count == 0)
            {
                return null;
            }

            List<Dictionary<string, string>> listProps = new List<Dictionary<string, string>>();

            XmlElement xmlElement = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;

            foreach (XmlElement element in xmlElement)
            {
                if (element.Name != sectionName)
                    continue;

                Dictionary<string, string> props = new Dictionary<string, string>();

                // bAttributes selects the layout: true reads each attribute as a name/value pair,
                // and false reads each child element's name and inner text. When a name repeats,
                // its last value is kept.
                if (bAttributes)
                {
                    foreach (XmlNode n in element.Attributes)
                    {
                        // Reverses the "&" to "&amp;" escaping applied on save. Example: stored
                        // "A&amp;B" is read back as "A&B".
                        string value = (n.Value.Clone() as string).Replace("&amp;", "&");
                        props[n.Name] = value;
                    }
                }
                else
                {
                    foreach (XmlNode n in element)
                    {
                        string value = (n.InnerText.Clone() as string).Replace("&amp;", "&");
                        props[n.Name] = value;
                    }
                }

                // One dictionary is added per matching section, in document order.
                listProps.Add(props);
            }

            return listProps;
        }
        /// <summary>
        /// Saves the site properties.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="bAttributes">if set to <c>true</c> [b attributes].</param>
        public static void SaveSiteProperties(XmlDocument doc, Dictionary<string, string> properties, string sectionName, bool bAttributes)
        {
            // Wraps the single dictionary so that the base save writes exactly one section.
            List<Dictionary<string, string>> props = new List<Dictionary<string, string>>();
            props.Add(properties);
            BaseSaveSiteProperties(doc, props, sectionName, bAttributes);
        }
        public static void RemoveSiteProperty(XmlDocument doc, string sectionName)
        {
            // Removes every direct child of the first LoggerConfig element that is named
            // sectionName; if none is found, the document is unchanged.
            XmlElement xmlElement = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;

            List<XmlElement> elements = new List<XmlElement>();

            foreach (XmlElement element in xmlElement)
            {
                if (element.Name == sectionName)
                {
                    elements.Add(element);
                }
            }

            // Matches are collected first and removed in this second loop, so the child collection
            // is not changed while it is being enumerated.
            foreach (XmlElement element in elements)
            {
                xmlElement.RemoveChild(element);
            }



        }
        /// <summary>
        /// Does a base save.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="sectionName">Name of the section.</param>
        /// <param name="bAttributes">if set to <c>true</c> [b attributes].</param>
        public static void BaseSaveSiteProperties(XmlDocument doc, List<Dictionary<string, string>> properties, string sectionName, bool bAttributes)
        {
            XmlElement xmlElement = doc.GetElementsByTagName("LoggerConfig")[0] as XmlElement;

            // Existing sections are removed before writing, so a save replaces them rather than
            // adding to them; an empty properties list just clears the section.
            RemoveSiteProperty(doc, sectionName);

            foreach (Dictionary<string, string> prop in properties)
            {
                // Create a new element
                XmlElement sectionElement = doc.CreateElement(sectionName);
                // Each dictionary becomes its own section element, appended after LoggerConfig's
                // existing children.
                xmlElement.AppendChild(sectionElement);

                foreach (string key in prop.Keys)
                {
                    // Escapes "&" before the XML writer escapes it again, so the file holds
                    // "&amp;amp;"; BaseLoadProperties undoes one level.
                    string value = (prop[key].Clone() as string).Replace("&", "&amp;");

                    if (bAttributes)
                    {
                        // Create a new attribute
                        XmlAttribute attribute = doc.CreateAttribute(key);
                        attribute.Value = value;
                        sectionElement.Attributes.Append(attribute);

                    }
                    else
                    {
                        // Create a sub element
                        XmlElement element = doc.CreateElement(key);
                        element.InnerText = value;
                        sectionElement.AppendChild(element);
                    }
                }
            }


        }

        public List<PWObject> GetMappedLoggers()
        {
            List<PWObject> l = GetLoggers();
            // Keeps only the sites in this subtree that have been given coordinates.
            return l.FindAll(pwObject2 => pwObject2.GetCoordinates() != null);
        }
        public List<PWObject> GetLoggers()
        {
            // Walks m_Children rather than the derived-site lists, and includes this node itself
            // when it is a site.
            return Select(pwObject2 => pwObject2.DataObjectType == ObjectType.Site,false);
        }

        public ValmebexPoint GetMapCentre()
        {
            List<PWObject> loggers = GetMappedLoggers();

            if (loggers.Count == 0)
                return null;

            // Each bound starts at the opposite extreme, so the first logger sets both bounds.
            double maxLat = Double.MinValue;
            double maxLon = Double.MinValue;
            double minLat = Double.MaxValue;
            double minLon = Double.MaxValue;


            foreach (PWObject o in loggers)
            {
                maxLat = (o.GetCoordinates().m_latitude > maxLat) ? o.GetCoordinates().m_latitude : maxLat;
                maxLon = (o.GetCoordinates().m_longitude > maxLon) ? o.GetCoordinates().m_longitude : maxLon;

                minLat = (o.GetCoordinates().m_latitude < minLat) ? o.GetCoordinates().m_latitude : minLat;
                minLon = (o.GetCoordinates().m_longitude < minLon) ? o.GetCoordinates().m_longitude : minLon;
            }

            // Returns the centre of the bounding box, not the average of the points. For example,
            // latitudes 50 and 52 with longitudes -2 and 0 give (51, -1), however many loggers lie
            // between them.
            ValmebexPoint point = new ValmebexPoint(minLat + ((maxLat -minLat)/ 2 ), minLon + ((maxLon - minLon)/ 2 ), 0, 0);

            return point;
        }


 
        public bool CanDragToMap()
        {
            // True only for a non-derived site that has not been placed yet.
            return (DataObjectType == ObjectType.Site && !IsDerivedSite && m_Cordinates == null);
        }
        public bool CanMap()
        {
            bool can = false;

            // Root is always mappable. Groups and subgroups are mappable when any node in their
            // subtree, themselves included, has coordinates. Non-derived sites are mappable once
            // placed, and every other node, derived sites included, gives false.
            if (DataObjectType == ObjectType.Root)
            {
                can = true;
            }
            else if (DataObjectType == ObjectType.Group || DataObjectType == ObjectType.SubGroup)
            {
                can = Select(pwObject2 => pwObject2.GetCoordinates() != null, false).Count > 0;

            }
            else if (DataObjectType == ObjectType.Site && !IsDerivedSite)
            {
                can = (m_Cordinates != null);
            }

            return can;
        }
    }

    public class PWObjectNodeSorter : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Compares TreeView nodes by the BasePWObject stored in each node's Tag.
            BasePWObject xNode = (x as TreeNode).Tag as BasePWObject;
            BasePWObject yNode = (y as TreeNode).Tag as BasePWObject;

            // When either tag is missing or is not a BasePWObject, the result is -1 whatever the
            // argument order.
            if (yNode == null || xNode == null)
                return -1;



            // The lower ObjectType value sorts first; equal types fall back to String.Compare on
            // the names, which is culture-sensitive, so two sites named "Alpha" and "Beta" sort
            // Alpha first.
            if ((int)xNode.DataObjectType < (int)yNode.DataObjectType)
                return -1;

            else if ((int)xNode.DataObjectType > (int)yNode.DataObjectType)
                return 1;

            return String.Compare(xNode.Name, yNode.Name);
        }

        #endregion IComparer Members
    }
}
