/*
 * Empty EventArgs subclass; raising it conveys only that the event happened.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public class CommandParsedEventArgs:EventArgs
    {
    }
}
