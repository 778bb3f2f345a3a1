/*
 * A tree view item that produces TreeListViewItem containers for its children and works out its
 * own depth in the tree the first time Level is read.
 */
using System.Windows.Controls;
using System.Windows;

namespace Valmebex.UILibrary.Wpf
{
    public class TreeListViewItem : TreeViewItem
    {
        private int m_Level = -1;

        public int Level
        {
            get
            {
                // The value -1 marks Level as not yet computed. A top-level item, whose owner is
                // the TreeListView rather than an item, gets 0, and each child gets its parent's
                // Level plus one. The result is then cached.
                if (m_Level == -1)
                {
                    TreeListViewItem parent =
                      ItemsControl.ItemsControlFromItemContainer(this) as TreeListViewItem;
                    m_Level = (parent != null) ? parent.Level + 1 : 0;
                }
                return m_Level;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
