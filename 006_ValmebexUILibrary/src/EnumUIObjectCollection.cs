/*
 * An observable collection of EnumUIObject items that adds only a parameterless constructor.
 */
using System.Collections.ObjectModel;
using System.Resources;

namespace Valmebex.UILibrary
{
    public class EnumUIObjectCollection : ObservableCollection<EnumUIObject>
    {
        public EnumUIObjectCollection()
        { }
    }
}
