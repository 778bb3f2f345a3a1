using System.Windows;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// An extension of the TreeView control with GridView properties. 
    /// </summary>
    public class TreeListView : TreeView
    {
        /// <summary>
        /// Created lazily on first read and never replaced, so templates binding to Columns always
        /// see the same collection.
        /// </summary>
        private GridViewColumnCollection m_Columns;

        /// <summary>
        /// Item containers are TreeListViewItem so each row can report its nesting Level for
        /// indenting the first column.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        /// <summary>
        /// This property is irritating, but necessary for control to work.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get
            {
                if (m_Columns == null)
                {
                    m_Columns = new GridViewColumnCollection();
                }
                return m_Columns;
            }
        }
    }
}
