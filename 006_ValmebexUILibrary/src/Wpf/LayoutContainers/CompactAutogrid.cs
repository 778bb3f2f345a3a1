/*
 * An internal Panel subclass with no members of its own; all its behavior comes from Panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf.LayoutContainers
{
    class CompactAutoGrid : Panel
    {
    }
}
