/*
 * Picks an item container's style from a list of key pairs, where each pair's IsMatch decides
 * whether its Style applies. StyleKeyPair matches on the item's exact runtime type. If nothing
 * matches or the list is null, selection falls back to the base StyleSelector.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;


namespace Valmebex.UILibrary.Wpf
{
    public class SimpleStyleSelector : StyleSelector
    {
        private List<StyleKeyPairBase> m_Pairs = new List<StyleKeyPairBase>();
        public List<StyleKeyPairBase> Pairs
        {
            get { return m_Pairs; }
            set { m_Pairs = value; }
        }

        public sealed override Style SelectStyle(object item, DependencyObject container)
        {
            if (Pairs != null)
            {
                Style style = null;
                // Every pair is checked, so when several match, the last matching pair in the list
                // wins.
                foreach (StyleKeyPairBase pair in m_Pairs)
                {
                    if (pair.IsMatch(item))
                        style = pair.Style;
                }

                if (style != null)
                    return style;
            }
            return base.SelectStyle(item, container);
        }
    }

    public abstract class StyleKeyPairBase
    {
        public abstract bool IsMatch(object item);

        private Style _Style;
		public Style Style
        {
            get { return _Style; }
            set { _Style = value; }
        }
    }

    public class StyleKeyPair : StyleKeyPairBase
    {
        private Type _Type;
		public Type Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

        public override bool IsMatch(object item)
        {
            if (item != null)
                if (this.Type != null)
                    if (item.GetType() == this.Type)
                        return true;

            return false;
        }
    }
}
