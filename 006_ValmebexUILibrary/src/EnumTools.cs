/*
 * Builds a list with one UI object per value that Enum.GetValues returns for the given enum type,
 * converting each through ToUIObject with a resource manager and a resource-name prefix. The two
 * shorter overloads forward to the three-argument one: the first passes an empty prefix, and the
 * second takes the manager and prefix from an args object.
 */
using System;
using System.Resources;
using System.Collections.Generic;

namespace Valmebex.UILibrary
{
    public class EnumTools
    {
        public static IEnumerable<EnumUIObject> GetOptions(Type a_EnumType, ResourceManager a_ResourceManager)
        {
            return GetOptions(a_EnumType, a_ResourceManager, "");
        }

        public static IEnumerable<EnumUIObject> GetOptions(Type a_EnumType, EnumUIObjectArgs a_Args)
        {
            return GetOptions(a_EnumType, a_Args.ResourceManager, a_Args.Prefix);
        }

        public static IEnumerable<EnumUIObject> GetOptions(Type a_EnumType, ResourceManager a_ResourceManager
            , string a_ResourcePrefix)
        {
            List<EnumUIObject> options = new List<EnumUIObject>();

            foreach (Enum opt in Enum.GetValues(a_EnumType))
            {
                options.Add(opt.ToUIObject(a_ResourceManager, a_ResourcePrefix));
            }

            return options;
        }
    }
}
