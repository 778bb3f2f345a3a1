/*
 * Reports developer mode when the process was started with a "-dev" argument anywhere among its
 * arguments.
 */
using System;
using System.Linq;

namespace Valmebex.MicroPhocus.Application
{
    public class CommandLine
    {
        public static bool IsDeveloperMode => Environment.GetCommandLineArgs().Contains("-dev");
    }
}
