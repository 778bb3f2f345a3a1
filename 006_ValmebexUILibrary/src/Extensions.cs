/*
 * Looks up display text for enum values in a ResourceManager and wraps values as EnumUIObject for
 * the UI. The resource key is the prefix followed by the name from ToString, so with prefix
 * "Colour_" the value Red is looked up as "Colour_Red". The ToUIObject overloads hand the value, a
 * manager and a prefix to EnumUIObject's constructors, using an empty prefix when only a manager
 * is given.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Resources;

namespace Valmebex.UILibrary { 
    public static  class Extensions
    {
        public static string ToLocalisedString(this System.Enum a_Value, ResourceManager a_ResXManager, string a_ResourcePrefix)
        {
            string p_String = a_Value.ToString();
            // ResourceManager.GetString returns null when no resource has this key.
            return a_ResXManager.GetString(a_ResourcePrefix + p_String);
        }

        public static bool TryLocalise(this System.Enum a_Value, ResourceManager a_ResXManager, string a_ResourcePrefix, out string a_Result)
        {
            string p_String = a_Value.ToString();
            a_Result = a_ResXManager.GetString(a_ResourcePrefix + p_String);
            // Both null and empty text count as failure; a_Result still holds whatever the lookup
            // returned.
            return !(a_Result == "") && a_Result!=null;
        }

        public static EnumUIObject ToUIObject(this System.Enum a_Value)
        {
            return new EnumUIObject(a_Value);
        }

        public static EnumUIObject ToUIObject(this System.Enum a_Value, ResourceManager a_ResourceManager)
        {
            return new EnumUIObject(a_Value, a_ResourceManager, "");
        }

        public static EnumUIObject ToUIObject(this System.Enum a_Value, EnumUIObjectArgs a_Args)
        {
            // Unpacks the manager and prefix from the args object and passes them on.
            return new EnumUIObject(a_Value, a_Args.ResourceManager, a_Args.Prefix);
        }

        public static EnumUIObject ToUIObject(this System.Enum a_Value, ResourceManager a_ResourceManager, string a_ResourcePrefix)
        {
            return new EnumUIObject(a_Value, a_ResourceManager, a_ResourcePrefix);
        }

        public static IEnumerable<EnumUIObject> ToUIObjects(this IEnumerable<System.Enum> a_Values, ResourceManager a_ResourceManager, string a_ResourcePrefix)
        {
            // Results are built eagerly, so a_Values is enumerated once, here, and later changes
            // to it do not show in the returned list.
            List<EnumUIObject> p_Results = new List<EnumUIObject>();
            foreach (Enum p_Enum in a_Values) {
                p_Results.Add(p_Enum.ToUIObject(a_ResourceManager, a_ResourcePrefix));
            }
            return p_Results;
        }
    }
}
