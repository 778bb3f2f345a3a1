using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Creates the necessary uri to access resources within the Wpf dll.
    /// </summary>
    internal static class Global
    {
        private static string assemblyShortName;

        private static string AssemblyShortName
        {
            get
            {
                // The short name is worked out once on first use and then reused.
                if (assemblyShortName == null)
                {
                    var a = typeof(Global).Assembly;

                    // Parse the short name from the assembly's full name
                    assemblyShortName = a.ToString().Split(',')[0];
                }

                return assemblyShortName;
            }
        }

        public static Uri MakePackUri(string relativeFile)
        {
            var uriString = "pack://application:,,,/" + Global.AssemblyShortName + ";component/" + relativeFile;
            return new Uri(uriString);
        }
    }
}
