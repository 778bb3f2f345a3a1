// Stand-in for the PresentationFramework controls the LCF report's view model holds or creates
// (DataViewModel: its page-size ComboBoxItem and its selected DataGridCellInfo). Under Mono only;
// .NET Framework loads the real assembly.
namespace System.Windows.Controls
{
    /// <summary>
    /// A control showing one piece of content.
    /// </summary>
    public class ContentControl
    {
        public object Content { get; set; }
    }

    /// <summary>
    /// One entry of a combo box.
    /// </summary>
    public class ComboBoxItem : ContentControl
    {
    }

    /// <summary>
    /// A column of a data grid.
    /// </summary>
    public class DataGridColumn
    {
        public int DisplayIndex { get; set; }
    }

    /// <summary>
    /// A data grid column showing text.
    /// </summary>
    public class DataGridTextColumn : DataGridColumn
    {
    }

    /// <summary>
    /// A data grid cell: the row's item and the cell's column.
    /// </summary>
    public struct DataGridCellInfo
    {
        public DataGridCellInfo(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }

        public DataGridColumn Column { get; }
    }
}
