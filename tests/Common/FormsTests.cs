/*
 * Exercises Windows Forms controls and helper classes without showing any window. Construction
 * alone checks that designer resources load. Further tests check the file watcher's filters, page
 * handling in the properties tree, the restart of a timeout flag, the progress bar at edge sizes,
 * repainting in the selection control and the list view's rows. Where a test needs window
 * messages, it pumps them with Application.DoEvents. Because errors inside message handlers go to
 * Application.ThreadException instead of the test, those tests subscribe a handler, unsubscribe it
 * in finally and assert that nothing was captured.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using Valmebex.CommonStuff;
using Valmebex.Utilities;
using Xunit;

namespace MicroPhocus.Tests.Common
{
	/// <summary>
	/// The forms and controls load the resources their designer code asks for.
	/// </summary>
	public class FormsTests
	{
		[Fact]
		public void FormsAndControls_LoadTheirResources()
		{
			// The two strings must appear as the items of the only ListBox, and the caption must
			// give the form a non-empty Text.
			using (ListMsgBox objBox = new ListMsgBox(new[] { "one", "two" }, "Import"))
			{
				Assert.Equal(2, objBox.Controls.OfType<ListBox>().Single().Items.Count);
				Assert.False(string.IsNullOrEmpty(objBox.Text));
			}
			// Constructing and disposing is the whole check here: a resource the designer code
			// cannot find would throw from the constructor.
			using (Progress objProgress = new Progress(null)) { }
			using (ValmebexProgressForm objForm = new ValmebexProgressForm()) { }
			using (PropertiesControl objProperties = new PropertiesControl()) { }
			// The image comes from the resources, so a null here would mean it was not loaded.
			using (SelectionControl objSelection = new SelectionControl())
				Assert.NotNull(objSelection.Controls[0].BackgroundImage);
		}

		[Fact]
		public void FileWatchItem_ExistingFilesMatchesSeveralFilters()
		{
			string strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(strDir);
			try
			{
				foreach (string strName in new[] { "a.txt", "b.csv", "c.log" })
					File.WriteAllText(Path.Combine(strDir, strName), "");
				List<string> lstFound = new List<string>();
				using (FileWatchItem objWatch = new FileWatchItem())
				{
					objWatch.Path = strDir;
					// The patterns are separated by semicolons; c.log matches neither of them, so
					// two callbacks are expected.
					objWatch.Filters = "*.txt;*.csv";
					objWatch.NewFileArrived += (sender, strFile) => lstFound.Add(Path.GetFileName(strFile));
					// The handler is attached first, because ExistingFiles reports files that are
					// already in the folder through NewFileArrived.
					objWatch.ExistingFiles();
				}
				// The list is sorted so the comparison does not depend on the order of the
				// callbacks.
				lstFound.Sort();
				Assert.Equal(new[] { "a.txt", "b.csv" }, lstFound);
			}
			finally
			{
				// The recursive delete removes the three written files together with the folder.
				Directory.Delete(strDir, true);
			}
		}

		[Fact]
		public void PropertiesControl_RemovesPageUnderSecondSubcategory()
		{
			using (PropertiesControl objProperties = new PropertiesControl())
			{
				// The page goes under the second of two subcategories, so removing it must look
				// beyond the first child.
				TreeNode trnRoot = objProperties.AddCategory("Root");
				objProperties.AddCategory("First", trnRoot);
				TreeNode trnSecond = objProperties.AddCategory("Second", trnRoot);
				Control objPage = objProperties.AddPage(trnSecond, new Panel { Text = "Page" });

				objProperties.RemovePage(objPage);
				// Removing the page also removes its node from the Second category.
				Assert.Equal(0, trnSecond.Nodes.Count);
			}
		}

		[Fact]
		public void PropertiesControl_DockFillPagesSetBeforePagesApplies()
		{
			using (PropertiesControl objProperties = new PropertiesControl())
			{
				// The property is set before any page exists, and a page added later must still be
				// docked to Fill.
				objProperties.DockFillPages = true;
				Control objPage = objProperties.AddPage(objProperties.AddCategory("Input"), new Panel { Text = "Page" });

				Assert.True(objProperties.DockFillPages);
				Assert.Equal(DockStyle.Fill, objPage.Dock);
			}
		}

		[Fact]
		public void TimeoutFlag_RestartUsesGivenInterval()
		{
			// The flag is polled up to 200 times at 10 ms each, about 2 s, which gives the first
			// expiry plenty of time.
			using (TimeoutFlag objFlag = new TimeoutFlag(100))
			{
				for (int i = 0; i < 200 && !objFlag.Reached; i++) Thread.Sleep(10);
				Assert.True(objFlag.Reached);

				// Setting Started restarts the countdown. The second poll allows only about 600
				// ms, so a restart that used a longer interval than the one given would fail here.
				objFlag.Started = true;
				for (int i = 0; i < 60 && !objFlag.Reached; i++) Thread.Sleep(10);
				Assert.True(objFlag.Reached);
			}
		}

		[Fact]
		public void ValmebexProgressBar_ZeroHeight_IsNotDrawn()
		{
			// The resize runs from the window's message handler, which reports what it throws here.
			System.Exception objError = null;
			ThreadExceptionEventHandler objHandler = (sender, e) => objError = e.Exception;
			System.Windows.Forms.Application.ThreadException += objHandler;
			try
			{
				using (ValmebexProgressBar objBar = new ValmebexProgressBar())
				{
					// A height of 0 leaves no client area, and the resize handler must not draw
					// into it.
					objBar.Size = new System.Drawing.Size(200, 0);
					Assert.True(objBar.ClientRectangle.Height <= 0);
				}
			}
			finally
			{
				System.Windows.Forms.Application.ThreadException -= objHandler;
			}
			Assert.Null(objError);
		}

		[Fact]
		public void ValmebexProgressBar_ClosingWithoutAHandler_StopsAtItsPosition()
		{
			System.Exception objError = null;
			ThreadExceptionEventHandler objHandler = (sender, e) => objError = e.Exception;
			System.Windows.Forms.Application.ThreadException += objHandler;
			try
			{
				using (ValmebexProgressBar objBar = new ValmebexProgressBar())
				{
					// CreateControl gives the bar a handle, so its timer and paint messages can be
					// processed.
					objBar.CreateControl();
					objBar.Size = new System.Drawing.Size(20, 20);
					objBar.CurrentValue = 100;
					objBar.TimerStart();
					// A bar this small reaches its end well within the time given.
					System.Diagnostics.Stopwatch objWatch = System.Diagnostics.Stopwatch.StartNew();
					// Messages are pumped for 1.5 s so that timer ticks can move the bar to its
					// end.
					while (objWatch.ElapsedMilliseconds < 1500)
					{
						System.Windows.Forms.Application.DoEvents();
						Thread.Sleep(10);
					}
					// Resizing redraws the bar at its end, now that it is closing.
					objBar.IsClosing = true;
					objBar.Size = new System.Drawing.Size(20, 30);
					System.Windows.Forms.Application.DoEvents();
				}
			}
			finally
			{
				System.Windows.Forms.Application.ThreadException -= objHandler;
			}
			Assert.Null(objError);
		}

		[Fact]
		public void SelectionControl_SelectionFromCode_RepaintsTheItems()
		{
			using (SelectionControl objSelection = new SelectionControl())
			{
				// The first child control is the container that holds the item controls.
				objSelection.Add("one", new Panel());
				objSelection.Add("two", new Panel());
				objSelection.CreateControl();
				Control objBox = objSelection.Controls[0];
				int iRepaints = 0;
				foreach (Control objItem in objBox.Controls)
					objItem.Invalidated += (sender, e) => iRepaints++;

				// Selecting index 1 invalidates the two items, giving 2, and setting Selected to
				// null invalidates them again, giving 4.
				objSelection.SelectedIndex = 1;
				Assert.Equal(2, iRepaints);
				objSelection.Selected = null;
				Assert.Equal(4, iRepaints);
			}
		}

		[Fact]
		public void ListViewEx_PopulatedAgain_HoldsOnlyTheNewRows()
		{
			using (ListViewEx objList = new ListViewEx())
			{
				// The first data set has a Site column and a single row.
				System.Data.DataSet dsFirst = new System.Data.DataSet();
				dsFirst.Tables.Add().Columns.Add("Site");
				dsFirst.Tables[0].Rows.Add("old");
				objList.PopulateFromDataSet(dsFirst, new System.Collections.ArrayList { 1 });

				System.Data.DataSet dsSecond = new System.Data.DataSet();
				dsSecond.Tables.Add().Columns.Add("Logger");
				dsSecond.Tables[0].Rows.Add("new");
				// The second call must replace the old rows and columns, leaving only the row
				// "new" under the header Logger.
				objList.PopulateFromDataSet(dsSecond, new System.Collections.ArrayList { 2 });

				Assert.Equal(new[] { "new" }, objList.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal("Logger", objList.Columns.Cast<ColumnHeader>().Single().Text);
			}
		}
	}
}
