/*
 * Signal check result: registration state and a signal value.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public interface ISignalResult
    {
        Boolean IsRegistered { get; }
        int SignalValue { get; }
    }
}
