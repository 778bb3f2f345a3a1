using System;
using System.IO;

namespace Valmebex.Phocus.PhocusComms
{
    /// <summary>
    /// Tells whether the process has a console to show results on. A console host has one; a
    /// windowed program has none, and asking for the console size then throws.
    /// </summary>
    public static class CommsConsole
    {
        public static bool HasConsole
        {
            get
            {
                try
                {
                    return Console.WindowHeight > 0;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }
    }
}
