using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace Valmebex.Utilities.Serialization
{
    public enum SettingErrorType
    {
        NoError,
        SerializationError,
        FileNotFound
    }

    /// <summary>
    /// A class that holds settings to be serialized to SerializableSettings format
    /// </summary>
    public class SerializableSettings
    {
        #region Backing Fields and Properties
        private List<SettingsItem> m_StringSettings = new List<SettingsItem>();
        
        /// <summary>
        /// A list of the settings.
        /// </summary>
        [XmlArray("Entries"), 
        XmlArrayItem("Setting")]
        public List<SettingsItem> StringSettings
        {
            get { return m_StringSettings; }
            set { m_StringSettings = value; }
        }
        #endregion

        #region Add Setting Methods
        
        /// <summary>
        /// Adds a setting to the List of string settings.
        /// </summary>
        /// <param name="a_Key">The key of the setting to add</param>
        /// <param name="a_Value">The value of the setting to add</param>
        /// <param name="a_ReplaceExisting">Whether to replace an existing setting of the same key</param> 
        public void AddSetting(string a_Key, string a_Value, bool a_ReplaceExisting)
        {
            SettingsItem toAdd = new SettingsItem(a_Key, a_Value);
            SettingsItem existingItem = null;
            bool contains      = false;

            existingItem = m_StringSettings.Find((SettingsItem matchedSetting) => { return matchedSetting.Key == a_Key;});
            contains = existingItem != null;



              // Equivalent to "replace or not present": the entry is written unless an existing
              // key must be kept.
              if (!(!a_ReplaceExisting & contains))
              {
                    // Remove with null (no existing key) does nothing, so the same path handles
                    // add and replace.
                    m_StringSettings.Remove(existingItem);
                    m_StringSettings.Add(toAdd);
              }
        }

        /// <summary>
        /// Adds a setting item to the List of Settings.
        /// </summary>
        /// <param name="a_NewItem">The SettingsItem to add</param>
        /// <param name="a_ReplaceExisting">Whether to replace an existing setting of the same key</param>
        public void AddSetting(SettingsItem a_NewItem, bool a_ReplaceExisting)
        {
            AddSetting(a_NewItem.Key, a_NewItem.Value, a_ReplaceExisting);
        }
        #endregion
        #region Remove Setting Methods
        /// <summary>
        /// Removes a setting with the matching key
        /// </summary>
        /// <param name="a_Key"> the key to find.</param>
        public void RemoveSetting(string a_Key)
        {
            // If no key matches, Find gives null and the removal does nothing.
            m_StringSettings.Remove(m_StringSettings.Find((SettingsItem matchedSetting) => 
                                                              { return matchedSetting.Key == a_Key; }));
        }

        /// <summary>
        /// Removes the given item.
        /// </summary>
        /// <param name="itemToRemove">the item whose key is removed</param>
        public void RemoveSetting(SettingsItem itemToRemove)
        {
            RemoveSetting(itemToRemove.Key);
        }
        #endregion

        #region Overrides and Getting Settings
        /// <summary>
        /// Gets the value of the setting with the matching key
        /// </summary>
        /// <param name="a_Key"> the key to find.</param>
        /// <about>Will return null if the key isnt found</about>
        /// <returns>the value of the setting</returns>
        public string GetSetting(string a_Key)
        {

            // Returns the first matching entry, or null when the key is absent.
            foreach(SettingsItem item in m_StringSettings)
            {
                  if (item.Key == a_Key)
                        return item.Value;
            }


            return null;
        }


        /// <summary>
        /// Returns an override to show the amount of settings in the List
        /// </summary>
        /// <returns>the number of settings as text</returns>
        public override string ToString()
        {
            return string.Format("{0} setting(s)", m_StringSettings.Count);
        } 

        #endregion
    }
}
