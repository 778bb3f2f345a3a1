using System;
using System.Resources;
using System.Windows.Markup;
using System.ComponentModel; //For notifying property changes.

namespace Valmebex.UILibrary
{
    /// <summary>
    /// Wraps one enum value with display text looked up from a ResourceManager, raising change
    /// notifications so bindings refresh when the value, manager or prefix changes.
    /// </summary>
    public class EnumUIObject : INotifyPropertyChanged
    {
        string m_Display = "";

        ResourceManager m_ResXManager = null;
        string m_ResourcePrefix = "";
        string m_Comments = "";
        Type m_Type = typeof(Enum);
        bool m_IsLocalised = false;
        
        /// <summary>
        /// Stays null until a value is set, so DisplayString, ResourceLookupKey, GetHashCode and
        /// the Enum conversion need a value assigned first.
        /// </summary>
        private Enum m_Value;

        object m_Tag = null;

        //Has to have a default constructor, so the object can be made static resource.
        public EnumUIObject()
        {
        }
        public EnumUIObject(Enum a_Value, ResourceManager a_ResXManager, string a_ResourcePrefix)
        {
            SetValue(a_Value, a_ResXManager, a_ResourcePrefix);
        }

        internal EnumUIObject(Enum a_Value)
        {
            SetValue(a_Value);
        }

        //A version of SetValue with only one argument.
        void SetValue(Enum a_Value)
        {
            // A null value changes nothing here and raises no notifications.
            if (a_Value != null)
            {
                m_Display = a_Value.ToString();
                m_Value = a_Value;
                m_Type = a_Value.GetType();
                NotifyPropertyChanged("Value");
                NotifyPropertyChanged("Type");
                NotifyPropertyChanged("DisplayString");
            }
        }

        void SetValue(Enum a_Value, ResourceManager a_ResXManager, string a_ResourcePrefix)
        {
            if (a_Value != null)
            {
                // Sets the plain ToString text first, so m_Display holds the enum name whenever
                // there is no manager to localise with.
                SetValue(a_Value);

                // Without a manager the object counts as not localised, so DisplayString falls
                // back to the enum name.
                if (a_ResXManager == null)
                {
                    m_IsLocalised = false;
                    NotifyPropertyChanged("HasLocalisationFailed");

                    return;
                }
                else
                {
                    // Writes straight into m_Display; when the lookup fails, HasLocalisationFailed
                    // makes DisplayString ignore whatever was written.
                    m_IsLocalised = a_Value.TryLocalise(a_ResXManager, a_ResourcePrefix, out m_Display);
                    m_ResXManager = a_ResXManager;
                    m_ResourcePrefix = a_ResourcePrefix;
                }



                // These notifications are only raised on the localised path; the early return
                // above skips ResourceLookupKey and ResourceManager.
                NotifyPropertyChanged("HasLocalisationFailed");
                NotifyPropertyChanged("ResourceLookupKey");
                NotifyPropertyChanged("ResourceManager");
                NotifyPropertyChanged("DisplayString");

                return;
            }
            else
                m_Display = "<No Value>";
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Properties.
        /// <summary>
        /// A user settable object which can be used to store information alongside the enum.
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }
        /// <summary>
        /// Gets and sets the ResXManager which holds the resources for this enum.
        /// </summary>
        public ResourceManager ResourceManager
        {//This property has a setter as well as a getter for Enum to be used as a StaticResource.
            get { return m_ResXManager; }
            set
            {
                m_ResXManager = value;
                // Re-runs the lookup with the stored value and prefix, so properties can be set in
                // any order from XAML.
                SetValue(m_Value, m_ResXManager, m_ResourcePrefix);
            }
        }
        /// <summary>
        /// A user settable string which can be used to store information about the enum here.
        /// </summary>
        public string Comments
        {
            get { return m_Comments; }
            set
            {
                m_Comments = value;
                NotifyPropertyChanged("Comments");
            }
        }
        /// <summary>
        /// Gets/Sets the enum this class is predominently about.
        /// </summary>
        public Enum Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                // Passing null leaves the previous display text in place.
                SetValue(m_Value, m_ResXManager, m_ResourcePrefix);
            }
        }
        /// <summary>
        /// Returns the value of the enum, as a possibly-localised string.
        /// </summary>
        public string DisplayString
        {
            get
            {
                if (HasLocalisationFailed)

                    return m_Value.ToString();

                return m_Display;
            }
        }

        /// <summary>
        /// Returns the Enum object's type, which is needed to index the specific resource stored for that enum type.
        /// </summary>
        public Type EnumType
        {
            get { return m_Type; }
        }

        public bool HasLocalisationFailed
        {
            get
            {
                return !m_IsLocalised;
            }
        }
        public string ResourceLookupKey
        {//This property has a setter as well as a getter for Enum to be used as a StaticResource.
            get
            {
                // The key is the prefix joined to the enum name, for example prefix "Mode_" and
                // value Auto give "Mode_Auto".
                return m_ResourcePrefix + m_Value.ToString();
            }
            set
            {
                // The setter takes only the prefix, not a whole key, so reading back gives the
                // prefix plus the enum name.
                m_ResourcePrefix = value;
                SetValue(m_Value, m_ResXManager, m_ResourcePrefix);
            }
        }


        #endregion
        #region Events.
        /// <summary>
        /// Starting with an empty delegate means the event is never null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate(object sender, PropertyChangedEventArgs e) { };
        #endregion
        #region Overrides.
        public override string ToString()
        {
            if (m_Display == "" || m_Display == null)
                return "";
            return m_Display;
        }
        /// <summary>
        /// Compares by enum type and value against another wrapper, and by value alone against a
        /// bare enum.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is EnumUIObject)
            {
                EnumUIObject l_UIObject = obj as EnumUIObject;

                if (l_UIObject != null)
                {
                    if (l_UIObject.EnumType == this.EnumType)
                    {
                        return Equals(this.m_Value, l_UIObject.m_Value);
                    }
                }
            }
            else
            {
                // Lets a wrapper equal a plain enum of the same value; the reverse comparison does
                // not hold.
                return m_Value.Equals(obj);
            }

            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Hashes only the enum value, which matches Equals.
            return Value.GetHashCode();
        }
        /// <summary>
        /// Returns null when the wrapper holds no value, and throws when the wrapper itself is
        /// null.
        /// </summary>
        public static implicit operator Enum(EnumUIObject uiObject)//implicit rather than explicit, because the idea is to 'return' the internal enum's value to a different enum's value.
        {
            return uiObject.Value;
        }
        #endregion

    }
}
