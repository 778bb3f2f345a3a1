/*
 * Maps an LCF level from 1 to 4 to a brush: steel blue, forest green, orange and red, with white
 * for any other level. The level comes from one of three sources. With the parameter
 * "EpochDataGrid" it is a data grid cell whose bound item is a CNVDisplay. With "LCFTableColour"
 * it is the first item of the cell's row. Otherwise it is a boxed long passed directly. Any other
 * input yields DependencyProperty.UnsetValue, so the binding uses its fallback; converting back is
 * not supported.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    public class LCFColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An exact type comparison is used, so a subclass of DataGridCell takes neither branch
            // and falls through to UnsetValue.
            if (value.GetType() == typeof(DataGridCell))
            {
                // parameter is the binding's ConverterParameter and selects how the level is
                // found; any other text for a cell returns UnsetValue.
                if (parameter.ToString() == "EpochDataGrid")
                {
                    DataGridCell cell = (DataGridCell)value;
                    if (cell == null)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    // Uses the column's position in the grid's column collection as the row's item
                    // index, which reordering columns does not change.
                    int columnIndex = CellTemplateConverter.GetColumnIndex(cell);
                    // The cast assumes grid rows are DataRowView items, as from a DataTable view.
                    DataRowView drv = (DataRowView)cell.DataContext;
                    if (drv == null)
                    {
                        // A missing row gives null rather than UnsetValue, so the target gets no
                        // brush instead of its fallback.
                        return null;
                    }
                    object item = drv.Row.ItemArray[columnIndex];
                    // Empty and DBNull entries also return null.
                    if (item == null || item.GetType() == typeof(DBNull))
                    {
                        return null;
                    }
                    // Exact-type check: cells holding other values keep their default look via
                    // UnsetValue.
                    if (item.GetType() != typeof(CNVDisplay))
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    CNVDisplay lcf = (CNVDisplay)item;
                    if (lcf == null)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    // An item with LCF 3 paints orange, while 0 or 5 paints white.
                    switch (lcf.LCF)
                    {
                        case 1:
                            {
                                return Brushes.SteelBlue;
                            }
                        case 2:
                            {
                                return Brushes.ForestGreen;
                            }
                        case 3:
                            {
                                return Brushes.Orange;
                            }
                        case 4:
                            {
                                return Brushes.Red;
                            }
                        default:
                            {
                                return Brushes.White;
                            }
                    }
                }
                else if (parameter.ToString() == "LCFTableColour")
                {
                    DataGridCell cell = (DataGridCell)value;
                    // The cell at display position 0 is left uncolored; every other cell in the
                    // row takes its color from the row's first item.
                    if (cell == null || cell.Column.DisplayIndex == 0)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    DataRowView drv = (DataRowView)cell.DataContext;
                    if (drv == null)
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    object item = drv.Row.ItemArray[0];
                    if (item == null || item.GetType() == typeof(DBNull))
                    {
                        return DependencyProperty.UnsetValue;
                    }
                    // Convert.ToInt32 accepts any convertible value, so a level stored as the text
                    // "2" gives forest green; a value that cannot be converted throws.
                    switch (System.Convert.ToInt32(item))
                    {
                        case 1:
                            {
                                return Brushes.SteelBlue;
                            }
                        case 2:
                            {
                                return Brushes.ForestGreen;
                            }
                        case 3:
                            {
                                return Brushes.Orange;
                            }
                        case 4:
                            {
                                return Brushes.Red;
                            }
                        default:
                            {
                                return Brushes.White;
                            }
                    }
                }
            }
            else if (value.GetType() == typeof(long))
            {
                // Only an exact long reaches here; a boxed int or other numeric type returns
                // UnsetValue.
                long lcf = System.Convert.ToInt64(value);
                switch (lcf)
                {
                    case 1:
                        {
                            return Brushes.SteelBlue;
                        }
                    case 2:
                        {
                            return Brushes.ForestGreen;
                        }
                    case 3:
                        {
                            return Brushes.Orange;
                        }
                    case 4:
                        {
                            return Brushes.Red;
                        }
                    default:
                        {
                            return Brushes.White;
                        }
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
