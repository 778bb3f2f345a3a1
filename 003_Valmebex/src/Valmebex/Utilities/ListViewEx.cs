using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Overrides ListView with extra functionality.
	/// </summary>
	public class ListViewEx : ListView
	{
		/// <summary>
		/// Class instance which tells column is used for sorting dates or regular text.
		/// </summary>
		public class ListViewItemComparer : IComparer 
		{
			/// <summary>
			/// Default constructor.
			/// </summary>
			public ListViewItemComparer() : this(0, true, false){}

			/// <summary>
			/// Zero-based column for sorting.
			/// </summary>
			public readonly int Column			= 0;
			/// <summary>
			/// True for ascending.
			/// </summary>
			public readonly bool Ascending		= true;
			/// <summary>
			/// True if this is date sort.
			/// </summary>
			public readonly bool DateSort		= false;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="iColumn">Zero-based column for sorting.</param>
			/// <param name="bAscending">True for ascending.</param>
			/// <param name="bDateSort">True if this is date sort.</param>
			public ListViewItemComparer(int iColumn, bool bAscending, bool bDateSort)
			{
				Column = iColumn;
				Ascending = bAscending;
				DateSort = bDateSort;
			}

			/// <summary>
			/// Compare two objects.
			/// </summary>
			/// <param name="x"></param>
			/// <param name="y"></param>
			/// <returns></returns>
			public int Compare(object x, object y) 
			{
				int iResult = 0;
				if (DateSort)
				{
					// DateTime.TryParse uses the current culture; text that cannot be parsed
					// sorts as DateTime.MinValue.
					DateTime d1, d2;
					DateTime.TryParse((x as ListViewItem).SubItems[Column].Text, out d1);
					DateTime.TryParse((y as ListViewItem).SubItems[Column].Text, out d2);
					iResult = DateTime.Compare(d1, d2);
				}
				else
					iResult = (string.Compare((x as ListViewItem).SubItems[Column].Text, (y as ListViewItem).SubItems[Column].Text));

				if (Ascending)
					iResult = -iResult;	//reverse value
				return iResult;
			}
		}

		/// <summary>
		/// This is to indicate which columns are to be sorted by date instead
		/// of alphabetically, since both use strings.  Make sure this gets set
		/// to the right values.
		/// </summary>
		public int [] DateColumns = null;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ListViewEx()
		{
			// Clicking a column header replaces the sorter, and that re-sorts the items.
			ColumnClick += new ColumnClickEventHandler(ListViewEx_ColumnClick);
		}

		/// <summary>
		/// This function copyies the entire listview into the clipboard,
		/// including the column headers.
		/// </summary>
		public void CopyToClipboard()
		{
			CopyToClipboard(this);
		}
				
		/// <summary>
		/// copies listview data into clipboard.
		/// </summary>
		/// <param name="lstView"></param>
		public static void CopyToClipboard(ListView lstView)
		{
			string strCopy = "";

			//columns
			bool bFirst = true;
			foreach(ColumnHeader objColumnHeader in lstView.Columns)
			{
				if(!bFirst) 
					strCopy += "\t";	//not first column, put a tab stop before it.
				strCopy += objColumnHeader.Text;	//add text
				bFirst = false;
			}

			//end line
			strCopy += "\n";

			//rows
			foreach(ListViewItem lvItem in lstView.Items)
			{
                // SubItems[0] is the item text, so the counter keeps the tab off the first column.
                // Rows end with \n only.
                int ii=1;
				//columns
				foreach(ListViewItem.ListViewSubItem sub in lvItem.SubItems)
				{
					if(ii > 1)	// not the first column - tab it.
						strCopy += "\t";	

					strCopy += sub.Text;
                    ii++;
				}
				//end line 
				strCopy += "\n";
			}

			//copy to clipboard.
			Clipboard.SetDataObject(strCopy);
		}

		/// <summary>
		/// Indicates wether a column represents date data.
		/// </summary>
		/// <param name="iColumn"></param>
		/// <returns></returns>
		public bool IsDateColumn(int iColumn)
		{
			// null means that no column is sorted as a date.
			return  DateColumns != null &&
					Array.IndexOf(DateColumns, iColumn) >= 0;
		}

		/// <summary>
		/// Sorts a ListViewEx object by the data in the indicated column, optionally taking into
		/// account that the data represents date items.
		/// </summary>
		/// <param name="iColumn">Column to sort.</param>
		/// <param name="bAscending">True if ascending, otherwise descending.</param>
		public void Sort(int iColumn, bool bAscending)
		{
			ListViewItemSorter = new ListViewItemComparer(iColumn, bAscending, IsDateColumn(iColumn));
			// The click handler then sees the same column and installs a comparer with the
			// opposite Ascending value, which is the one left in place.
			ListViewEx_ColumnClick(null, new ColumnClickEventArgs(iColumn));
		}

		/// <summary>
		/// Reverses sort direction when sorted column is re-clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListViewEx_ColumnClick(object sender, ColumnClickEventArgs e) 
		{
			bool bAscending = true;

			// A first click, or a click on a different column, starts with Ascending true;
			// clicking the same column again flips it.
			if (ListViewItemSorter != null)
			{
				if ((ListViewItemSorter as ListViewItemComparer).Column == e.Column)
					bAscending = !((ListViewItemSorter as ListViewItemComparer).Ascending);
			}

			ListViewItemSorter = new ListViewItemComparer(e.Column, bAscending, IsDateColumn(e.Column));
		}

		/// <summary>
		/// Populates the values of a listview from a dataset.
		/// </summary>
		/// <param name="dsData"></param>
		/// <param name="arDataItems"></param>
		public void PopulateFromDataSet(DataSet dsData, ArrayList arDataItems)
		{
			// The old items and columns are cleared before the new rows are added.
			Clear();

			// Only the first table is used.
			DataTable dtData = dsData.Tables[0];

			int iCount = 0;
			foreach (DataRow dr in dtData.Rows)
			{
				string [] arItemText = new string[dtData.Columns.Count];

				for (int i=0; i < dtData.Columns.Count; i++)
					arItemText[i] = dr[i].ToString();

				ListViewItem lvi = Items.Add(new ListViewItem(arItemText));
				lvi.Text = dr[0].ToString();
				// arDataItems needs at least one entry per row; row i gets arDataItems[i] as its
				// Tag.
				lvi.Tag = arDataItems[iCount++];
			}

			// The columns are added after the rows; each gets a fixed width of 100.
			foreach (DataColumn dc in dtData.Columns)
			{
				HorizontalAlignment ha = HorizontalAlignment.Right;
				string strDataTypeUpper = dc.DataType.ToString().ToUpper();
				// Matched on the type name, so System.String and System.DateTime align left,
				// System.Boolean is centered, and other types such as numbers align right.
				if (strDataTypeUpper.IndexOf("STRING") >= 0 || strDataTypeUpper.IndexOf("DATETIME") >= 0)
					ha = HorizontalAlignment.Left;
				else if (strDataTypeUpper.IndexOf("BOOL") >= 0)
					ha = HorizontalAlignment.Center;

				Columns.Add(dc.ColumnName, 100, ha);
			}
		}
	}
}
