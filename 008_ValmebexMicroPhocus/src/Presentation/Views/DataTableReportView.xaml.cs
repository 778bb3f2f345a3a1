/*
 * Code-behind for a data grid report bound to a DataViewModel. It restores and records the grid's
 * scroll position in the view model, sorts columns when a header text block is clicked, and writes
 * edited address text back to the database. On load it finds the grid's inner ScrollViewer by
 * walking the visual tree, subscribes to its scroll changes, and scrolls to the offsets the view
 * model kept from earlier. Each later scroll change copies both offsets back into the view model,
 * so reloading the view returns to the same place.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para DataTableReportView.xaml
    /// </summary>
    public partial class DataTableReportView : UserControl
    {
        /// <summary>
        /// Turned on and off together with this control's IsEnabled around loading and saving.
        /// </summary>
        private BusySpinner busySpinner = new BusySpinner();
        /// <summary>
        /// Column that last received a sort direction; it decides whether a header click flips the
        /// direction, and its arrow is cleared when another column is sorted.
        /// </summary>
        private DataGridTextColumn Previous;

        public DataTableReportView()
        {
            InitializeComponent();
            // Hooked on the grid's Loaded so the grid's visual tree exists when GetScrollbar
            // searches it.
            display.Loaded += Display_Loaded;
        }

        private void Display_Loaded(object sender, RoutedEventArgs e)
        {
            busySpinner.IsEnabled = true;
            IsEnabled = false;
            viewsComboBox.SelectedIndex = 0;
            var scroll = GetScrollbar(display);
            if (scroll != null)
            {
                scroll.ScrollChanged += scroll_ScrollChanged;
            }
            // If the DataContext is not a DataViewModel, the cast yields null and the catch falls
            // back to scrolling to the right end.
            try
            {
                var target = DataContext as DataViewModel;
                scroll.ScrollToVerticalOffset(target.VerticalOffset);
                // A horizontal offset of 0 counts as nothing stored, so a fresh view opens at the
                // right end instead of the left edge.
                if (target.HorizontalOffset > 0)
                {
                    scroll.ScrollToHorizontalOffset(target.HorizontalOffset);
                }
                else
                {
                    scroll.ScrollToRightEnd();
                }
            }
            catch
            {
                scroll.ScrollToRightEnd();
            }
            busySpinner.IsEnabled = false;
            IsEnabled = true;
        }

        void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var verticalOffset = e.VerticalOffset;
            var HorizontalOffset = e.HorizontalOffset;
            var target = DataContext as DataViewModel;
            target.VerticalOffset = verticalOffset;
            target.HorizontalOffset = HorizontalOffset;
        }

        /// <summary>
        /// Depth-first search that returns the first ScrollViewer in child order, searching each
        /// child's whole subtree before its next sibling, or null when there is none.
        /// </summary>
        private static ScrollViewer GetScrollbar(DependencyObject dep)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(dep, i);

                if (obj != null && obj is ScrollViewer)
                {
                    return obj as ScrollViewer;
                }

                var recursedscroll = GetScrollbar(obj);
                if (recursedscroll != null)
                {
                    return recursedscroll;
                }
            }

            return null;
        }

        /// <summary>
        /// Header click handler: the clicked TextBlock's text is matched against column headers to
        /// find the column to sort.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only one sort key is kept at a time.
                display.Items.SortDescriptions.Clear();
                TextBlock textBlock = (TextBlock)sender;
                DataGridTextColumn column = (DataGridTextColumn)display.Columns.Where(c => c.Header.ToString() == textBlock.Text).FirstOrDefault();
                if (column != null)
                {
                    ListSortDirection direction;
                    if (Previous != null)
                    {
                        // The same header clicked again flips direction, and any other header
                        // starts Descending; e.g. a header sorted Descending becomes Ascending,
                        // and clicking another header next gives Descending.
                        direction = Previous.Header.ToString() == column.Header.ToString() ? (Previous.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending) : ListSortDirection.Descending;
                        Previous.SortDirection = null;
                    }
                    else { direction = ListSortDirection.Descending; }
                    column.SortDirection = direction;
                    // This holds the column's display position, which is used to find the column
                    // again after OrderByLCF.
                    var PreviousDirection = column.DisplayIndex;

                    display.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, direction));

                    Previous = column;

                    // Except for the serial and address columns, the view model also reorders
                    // through OrderByLCF. The column at the saved display position is then marked
                    // Descending and becomes Previous.
                    if (column.Header.ToString() != Properties.Resources.sSerial && column.Header.ToString() != Properties.Resources.sAddress)
                    {
                        var target = this.DataContext as DataViewModel;
                        target.OrderByLCF(column);
                        DataGridTextColumn targetColumn = (DataGridTextColumn)display.Columns[PreviousDirection];
                        targetColumn.SortDirection = ListSortDirection.Descending;
                        Previous = targetColumn;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// On Return, saves the edited address of the row's logger; any other key only turns the
        /// busy state on and back off.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            busySpinner.IsEnabled = true;
            IsEnabled = false;
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;
                // The row's first column holds the logger id as hexadecimal text, which is parsed
                // in base 16 to the key Find uses; e.g. "1A" becomes 26.
                var id = ((DataRowView)textBox.DataContext).Row.ItemArray[0].ToString();
                // Commas become hyphens before saving, and the box then shows the stored text.
                var value = textBox.Text.Replace(',', '-');
                using (var Db = DbAdapter.GetNewAdapter())
                {
                    Db.Loggers.Find(Convert.ToInt64(id, 16)).address = value;
                    Db.SaveChanges();
                }
                textBox.Text = value;
            }
            busySpinner.IsEnabled = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Runs the same save as the Return path whenever the box loses focus, so an edit is stored
        /// without pressing Return.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            var id = ((DataRowView)textBox.DataContext).Row.ItemArray[0].ToString();
            var value = textBox.Text.Replace(',', '-');
            using (var Db = DbAdapter.GetNewAdapter())
            {
                Db.Loggers.Find(Convert.ToInt64(id, 16)).address = value;
                Db.SaveChanges();
            }
            textBox.Text = value;
        }
    }
}
