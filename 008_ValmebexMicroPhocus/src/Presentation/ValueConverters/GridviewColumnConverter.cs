/*
 * Turns a DataTable's column collection into the GridViewColumn list for a GridView. It produces
 * two fixed leading columns with localised Serial and Address headers, then one column per
 * remaining data column, headed by its ColumnName. Each column takes its template from the
 * matching property and binds to the DataRowView indexer by position only when that template is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Valmebex.MicroPhocus.Properties;

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    // DataColumnCollection to List<GridViewColumn>
    public class GridviewColumnConverter : IValueConverter
    {
        public DataTemplate SerialCellTemplate { get; set; }
        public DataTemplate AddressCellTemplate { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dataColumnCollection = value as DataColumnCollection;
            if (dataColumnCollection != null)
            {
                // The Serial and Address columns are added even when the collection has fewer than
                // two columns. Generated columns start at index 2 so the first two data columns
                // are not shown twice.
                var output = new List<GridViewColumn>();

                // serial column
                var columnSerial = new GridViewColumn();
                columnSerial.Header = Resources.sSerial;
                columnSerial.CellTemplate = SerialCellTemplate;
                var bindingSerial = new Binding("Item[0]");
                // In a GridViewColumn, DisplayMemberBinding takes precedence over CellTemplate, so
                // it is set only when no template is supplied; otherwise the template alone
                // decides what the cell shows.
                if (SerialCellTemplate == null)
                    columnSerial.DisplayMemberBinding = bindingSerial;
                output.Add(columnSerial);

                // address column
                var columnAddress = new GridViewColumn();
                columnAddress.Header = Resources.sAddress;
                columnAddress.CellTemplate = AddressCellTemplate;
                var bindingAddress = new Binding("Item[1]");
                if (AddressCellTemplate == null)
                    columnAddress.DisplayMemberBinding = bindingAddress;
                output.Add(columnAddress);

                // dynamic columns based on data
                for (int i = 2; i < dataColumnCollection.Count; i++)
                {
                    var gridViewColumn = new GridViewColumn();
                    Binding binding = null;

                    gridViewColumn.CellTemplate = this.CellTemplate;
                    gridViewColumn.HeaderTemplate = this.HeaderTemplate;
                    gridViewColumn.Header = dataColumnCollection[i].ColumnName;
                    // Without a cell template each generated column binds by index. Its header and
                    // values stay aligned only while the DataTable keeps its column order.
                    binding = new Binding("Item[" + i.ToString() + "]");
                    if (this.CellTemplate == null)
                        gridViewColumn.DisplayMemberBinding = binding;
                    output.Add(gridViewColumn);
                }


                return output;
            }
            // Any other value, including null, returns Binding.DoNothing, so the target keeps its
            // current columns.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Converting back gives null rather than throwing.
            return null;
        }
    }
}
