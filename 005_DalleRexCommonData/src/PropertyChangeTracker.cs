using System;
using System.Collections.Generic;
using Valmebex.Utilities;
using System.Reflection;
using System.Collections;

namespace DalleRex.CommonData
{
    /// <summary>
    /// This class is meant to keep track of property changes for all objects that inherit from it.
    /// Initial values are stored for the all the properties that are not ignored (m_arPropertiesToIgnore).
    /// This allows for reseting back to the initial values (RejectChanges) or the updating of values (AcceptChanges)
    /// </summary>
    public class PropertyChangeTracker
    {
        #region private - member data
        /// <summary>
        /// Initial property name and value pairs
        /// </summary>
        private GenericDictionary m_objProperyChanges = new GenericDictionary();
        #endregion
        /// <summary>
        /// Is this object dirty?
        /// </summary>
        public bool IsDirty
        {
            // IsDirty rebuilds the full change list by reflection on each call.
            get { return GetModifiedProperties().Length > 0; }
        }

     
        /// <summary>
        /// List of property names to ignore
        /// </summary>
        protected string[] m_arPropertiesToIgnore = new string[0];

        /// <summary>
        /// Is the given property ignored?
        /// </summary>
        /// <param name="strPropertyName">Given property name</param>
        /// <returns>true if ignored</returns>
        public bool IgnoreProperty(string strPropertyName)
        {
            bool bPropToIgnore = false;
            // Case-sensitive exact match against the names.
            foreach (string strPropToIgnore in m_arPropertiesToIgnore)
                if (strPropToIgnore == strPropertyName)
                {
                    bPropToIgnore = true;
                    break;
                }

            return bPropToIgnore;
        }
        /// <summary>
        /// Gets all the properties changed for this object
        /// </summary>
        public string[] GetModifiedProperties()
        {
            ArrayList arChanges = new ArrayList();

            Type type = GetType();
            // Only public properties are scanned; public fields such as ID or Events are never
            // tracked.
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo info in properties)
                if (!IgnoreProperty(info.Name) && info.Name != "IsDirty")
                {
                    // A missing snapshot entry counts as modified.
                    object objCurrentValue = m_objProperyChanges[info.Name];
                    object objValue = info.GetValue(this, null);
                    // Values are compared by ToString, so two values with the same text count as
                    // equal. A null value only equals another null value.
                    if (!HasSnapshot(info.Name) || (objCurrentValue == null) != (objValue == null)
                        || (objValue != null && objValue.ToString() != objCurrentValue.ToString()))
                        arChanges.Add(info.Name);
                }

            string[] arReturnChanges = new string[arChanges.Count];
            for (int i = 0; i < arReturnChanges.Length; i++)
                arReturnChanges[i] = ((string)arChanges[i]);


            return arReturnChanges;
        }

        private bool HasSnapshot(string strPropertyName)
        {
            foreach (string strKey in m_objProperyChanges.Keys)
                if (strKey == strPropertyName)
                    return true;
            return false;
        }

        /// <summary>
        /// Saves the current property values into the m_objPropertyChanges
        /// </summary>
        public void AcceptChanges()
        {
            // The snapshot is rebuilt from scratch, so properties no longer tracked drop out.
            m_objProperyChanges.Clear();

            Type type = GetType();
            PropertyInfo[] properties = type.GetProperties();

            foreach (PropertyInfo info in properties)
                if (!IgnoreProperty(info.Name) && info.Name != "IsDirty")
                    m_objProperyChanges.Add(info.Name, info.GetValue(this, null));
            
        }

        /// <summary>
        /// Reverts all of the object properties back to what was set in the m_objPropertyChanges dictionary
        /// </summary>
        public void RejectChanges()
        {
            foreach (string strPropertyName in m_objProperyChanges.Keys)
                if (!IgnoreProperty(strPropertyName))
                {
                    PropertyInfo objPropertyInfo = GetType().GetProperty(strPropertyName);
                    // Read-only properties in the snapshot would throw; the ignore list has to
                    // cover them. IsDirty is never put in the snapshot.
                    objPropertyInfo.SetValue(this, m_objProperyChanges[strPropertyName], null);
                }
        }
    }
}
