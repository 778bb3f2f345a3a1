/*
 * Declares a callback that takes a DebugOutputArgs and returns nothing.
 */
namespace VelsaTra
{
    public delegate void DebugOutputDelegate(DebugOutputArgs args);
}
