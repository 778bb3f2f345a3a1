/*
 * Builds, for one DataGrid cell, a DataTemplate showing a CNVDisplay value as a centred WrapPanel
 * of up to four pieces: a histogram button, a movement icon, a sound button and a note button.
 * Which pieces appear follows the Display flags at indexes 0 to 3, together with HasMoved and
 * HasSound. All the buttons share a background picked from LCF by GetColour. The cell's value is
 * read from the row's ItemArray at the position GetColumnIndex returns. Building the note piece
 * also attaches key handlers that record held keys in a list kept by the converter instance.
 */
using Valmebex.MicroPhocus.Application.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GeneralSettings;
using Valmebex.MicroPhocus.Properties;

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    public class CellTemplateConverter : IValueConverter
    {
        /// <summary>
        /// Keys currently held down, added by KeyIsPressed and removed by KeyIsUp. The handlers are
        /// instance delegates, so one list serves every panel this converter instance builds.
        /// </summary>
        private List<Key> PressedKeys = new List<Key>();

        /// <summary>
        /// The result is a template with no visual tree when the row is null, the item is null or
        /// DBNull, or the item's type is not exactly CNVDisplay. A derived type also falls through,
        /// because the check compares GetType for equality. Only a null cell gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataTemplate dataTemplate = new DataTemplate();
            // A non-null value that is not a DataGridCell throws InvalidCastException here; null
            // passes through the cast.
            var dataGridCell = (DataGridCell)value;

            if (dataGridCell != null)
            {
                // The column's position in the grid's column collection is kept when columns are
                // dragged, so ItemArray is read by that position. An index past the row's length
                // throws.
                int displayIndex = GetColumnIndex(dataGridCell);
                // A non-null DataContext that is not a DataRowView throws InvalidCastException
                // here.
                var dataRowView = (DataRowView)dataGridCell.DataContext;

                if (dataRowView != null)
                {
                    var cellItem = dataRowView.Row.ItemArray[displayIndex];
                    if (cellItem != null && cellItem.GetType() != typeof(DBNull))
                    {
                        if (cellItem.GetType() == typeof(CNVDisplay))
                        {
                            var cnvDisplayItem = (CNVDisplay)cellItem;

                            if (cnvDisplayItem != null)
                            {
                                // The WrapPanel is the template's root. Pieces are appended in a
                                // fixed order (histogram, movement, sound, note), which is also
                                // their left-to-right order.
                                FrameworkElementFactory factoryGrid = new FrameworkElementFactory(typeof(WrapPanel));
                                factoryGrid.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);

                                Style style = new Style();
                                // One Style instance carries the LCF background and is given to
                                // every button in this panel; for example, LCF 3 paints them
                                // orange.
                                style.Setters.Add(new Setter(Control.BackgroundProperty, GetColour(cnvDisplayItem.LCF)));

                                // Histogram
                                if (cnvDisplayItem.Display[0])
                                {
                                    // The histogram button takes its command, caption and tooltip
                                    // from HistogramButton. It shows whenever Display[0] is set,
                                    // regardless of HasMoved or HasSound.
                                    FrameworkElementFactory buttonHistogram = new FrameworkElementFactory(typeof(Button));
                                    buttonHistogram.SetValue(FrameworkElement.StyleProperty, style);
                                
                                    buttonHistogram.SetValue(ButtonBase.CommandProperty, cnvDisplayItem.HistogramButton.Command);
                                    buttonHistogram.SetValue(ContentControl.ContentProperty, cnvDisplayItem.HistogramButton.DisplayName);                                
                                    buttonHistogram.SetValue(FrameworkElement.ToolTipProperty, cnvDisplayItem.HistogramButton.Description);

                                    buttonHistogram.SetValue(FrameworkElement.WidthProperty, 20.0);
                                    buttonHistogram.SetValue(FrameworkElement.HeightProperty, 22.0);
                                    buttonHistogram.SetValue(Control.HorizontalContentAlignmentProperty,
                                        HorizontalAlignment.Left);
                                    buttonHistogram.SetValue(Control.VerticalContentAlignmentProperty,
                                        VerticalAlignment.Top);
                                    buttonHistogram.SetValue(Control.PaddingProperty, new Thickness(1.0, 1.0, 1.0, 1.0));
                                    buttonHistogram.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));
                                    factoryGrid.AppendChild(buttonHistogram);
                                }

                                // Movement
                                if (cnvDisplayItem.HasMoved && cnvDisplayItem.Display[1])
                                {
                                    // The movement marker is a plain image in a Grid, not a
                                    // button, so it has a tooltip but no command; it needs both
                                    // HasMoved and Display[1].
                                    FrameworkElementFactory gridCenter = new FrameworkElementFactory(typeof (Grid));
                                    FrameworkElementFactory imgCenter = new FrameworkElementFactory(typeof (Image));

                                    // The single-argument Uri constructor accepts only an absolute
                                    // URI, so the resources path must produce one or this line
                                    // throws UriFormatException. A new BitmapImage is created on
                                    // every conversion.
                                    BitmapImage biCenter =
                                        new BitmapImage(
                                            new Uri(LocationSettings.GetPhocusResourcesPath() + "/Grey.png"));

                                    imgCenter.SetValue(Image.SourceProperty, biCenter);
                                    imgCenter.SetValue(FrameworkElement.HeightProperty, 20.0);
                                    imgCenter.SetValue(FrameworkElement.WidthProperty, 15.0);
                                    imgCenter.SetValue(FrameworkElement.ToolTipProperty,
                                        Resources.sHasMoved);

                                    gridCenter.AppendChild(imgCenter);
                                    
                                    gridCenter.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));

                                    factoryGrid.AppendChild(gridCenter);
                                }

                                // Sound needs both HasSound and Display[2]. Its speaker image sits
                                // inside the button as content, so clicking the icon runs
                                // SoundButton's command.
                                if (cnvDisplayItem.HasSound && cnvDisplayItem.Display[2])
                                {
                                    // Sound Image
                                    FrameworkElementFactory gridCenter = new FrameworkElementFactory(typeof (Grid));
                                    FrameworkElementFactory imgCenter = new FrameworkElementFactory(typeof (Image));

                                    BitmapImage biCenter =
                                        new BitmapImage(
                                            new Uri(LocationSettings.GetPhocusResourcesPath() + "/Speaker.png"));

                                    imgCenter.SetValue(Image.SourceProperty, biCenter);
                                    imgCenter.SetValue(FrameworkElement.HeightProperty, 15.0);
                                    imgCenter.SetValue(FrameworkElement.WidthProperty, 15.0);
                                    imgCenter.SetValue(FrameworkElement.ToolTipProperty,
                                        Resources.sHasSound);

                                    gridCenter.AppendChild(imgCenter);

                                    //Sound Button
                                    FrameworkElementFactory factoryButtonInner = new FrameworkElementFactory(typeof (Button));
                                    factoryButtonInner.SetValue(ButtonBase.CommandProperty,
                                        cnvDisplayItem.SoundButton.Command);
                                    factoryButtonInner.SetValue(FrameworkElement.StyleProperty, style);

                                    factoryButtonInner.SetValue(FrameworkElement.WidthProperty, 20.0);
                                    factoryButtonInner.SetValue(FrameworkElement.HeightProperty, 20.0);
                                    factoryButtonInner.SetValue(Control.HorizontalContentAlignmentProperty,
                                        HorizontalAlignment.Left);
                                    factoryButtonInner.SetValue(Control.VerticalContentAlignmentProperty,
                                        VerticalAlignment.Top);
                                    factoryButtonInner.SetValue(Control.PaddingProperty, new Thickness(1.0, 1.0, 1.0, 1.0));
                                    factoryButtonInner.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));

                                    factoryButtonInner.AppendChild(gridCenter);

                                    factoryGrid.AppendChild(factoryButtonInner);
                                }

                                // Comments
                                if (cnvDisplayItem.Display[3])
                                {
                                    // Note
                                    FrameworkElementFactory gridCenter = new FrameworkElementFactory(typeof (Grid));
                                    FrameworkElementFactory imgCenter = new FrameworkElementFactory(typeof (Image));

                                    BitmapImage biCenter =
                                        new BitmapImage(
                                            new Uri(LocationSettings.GetPhocusResourcesPath() + "/Note.png"));

                                    imgCenter.SetValue(Image.SourceProperty, biCenter);
                                    imgCenter.SetValue(FrameworkElement.HeightProperty, 16.0);
                                    imgCenter.SetValue(FrameworkElement.WidthProperty, 20.0);
                                    // The note icon's tooltip is the comment text itself. Unlike
                                    // the sound piece, this one depends on Display[3] alone.
                                    imgCenter.SetValue(FrameworkElement.ToolTipProperty, cnvDisplayItem.CommentText);

                                    gridCenter.AppendChild(imgCenter);

                                    // Note Button
                                    FrameworkElementFactory factoryButtonInner = new FrameworkElementFactory(typeof (Button));

                                    factoryButtonInner.SetValue(ButtonBase.CommandProperty,
                                        cnvDisplayItem.NoteButton.Command);
                                    factoryButtonInner.SetValue(FrameworkElement.StyleProperty, style);

                                    factoryButtonInner.SetValue(FrameworkElement.WidthProperty, 20.0);
                                    factoryButtonInner.SetValue(FrameworkElement.HeightProperty, 20.0);
                                    factoryButtonInner.SetValue(Control.HorizontalContentAlignmentProperty,
                                        HorizontalAlignment.Left);
                                    factoryButtonInner.SetValue(Control.VerticalContentAlignmentProperty,
                                        VerticalAlignment.Top);
                                    factoryButtonInner.SetValue(Control.PaddingProperty, new Thickness(1.0, 1.0, 1.0, 1.0));
                                    factoryButtonInner.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0, 0.0, 0.0, 0.0));

                                    factoryButtonInner.AppendChild(gridCenter);

                                    // KeyDown and KeyUp bubble, so keys pressed while the note
                                    // button or any other element inside the panel has focus reach
                                    // these handlers. They are attached only when the note piece
                                    // is built.
                                    factoryGrid.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(KeyIsPressed));
                                    factoryGrid.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(KeyIsUp));

                                    factoryGrid.AppendChild(factoryButtonInner);
                                }
                                // The visual tree is set even when no flag is on, which gives an
                                // empty centred panel.
                                dataTemplate.VisualTree = factoryGrid;
                            }
                        }
                    }
                }
            }
            else
            {
                dataTemplate = null;
            }
            return dataTemplate;
        }

        /// <summary>
        /// Every key release inside the panel is marked handled, so ancestors never see KeyUp from
        /// here.
        /// </summary>
        private void KeyIsUp(object sender, KeyEventArgs e)
        {
            PressedKeys.Remove(e.Key);
            e.Handled = true;
        }

        private void ManageKeyPress()
        {
            if (PressedKeys.Contains(Key.LeftCtrl))
                if (PressedKeys.Contains(Key.N))
                {
                }
        }

        private void KeyIsPressed(object sender, KeyEventArgs e)
        {
            // Auto-repeat raises KeyDown again for a held key. This early return keeps duplicates
            // out of the list and leaves such repeats unhandled.
            if (PressedKeys.Contains(e.Key)) return;
            PressedKeys.Add(e.Key);
            ManageKeyPress();
            // Only the LeftCtrl plus N combination is marked handled, checked after the key is
            // recorded. For example, holding LeftCtrl then pressing N handles the N press, while
            // RightCtrl plus N is not handled.
            e.Handled = PressedKeys.Contains(Key.LeftCtrl) && PressedKeys.Contains(Key.N);
        }

        /// <summary>
        /// Climbs parents from the cell until a DataGrid is found and returns the column's index in
        /// its Columns collection. With no DataGrid ancestor, as for a cell not yet attached to the
        /// visual tree, DisplayIndex is used instead. A column missing from the collection gives
        /// -1.
        /// </summary>
        internal static int GetColumnIndex(DataGridCell cell)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(cell);
            while (parent != null && !(parent is DataGrid))
                parent = VisualTreeHelper.GetParent(parent);
            var dataGrid = parent as DataGrid;
            return dataGrid != null ? dataGrid.Columns.IndexOf(cell.Column) : cell.Column.DisplayIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; a binding that pushes a value back throws here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps LCF values 1 to 4 to blue, green, orange and red; 0, negatives and anything above 4
        /// fall to white.
        /// </summary>
        private Brush GetColour(long t)
        {
            switch (t)
            {
                case 1:
                    return Brushes.SteelBlue;
                case 2:
                    return Brushes.ForestGreen;
                case 3:
                    return Brushes.Orange;
                case 4:
                    return Brushes.Red;
                default:
                    return Brushes.White;
            }
        }
    }
}
