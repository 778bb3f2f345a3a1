/*
 * Feeds typed text into library calls and lists each input beside its result. Every Go or Convert
 * click goes through Run, which adds one row whether the call succeeds or throws. The text boxes
 * and combo boxes are fields created with the form. Page and UnitsPage place them, and the click
 * handlers read them, so both work on the same controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using Valmebex.CommonStuff;
using Valmebex.Utilities;

namespace CommonExample
{
	/// <summary>
	/// Opens one window with the common controls and runs the non-UI calls (unit conversion,
	/// reading interval parsing, logger time conversion) on what the user types.
	/// </summary>
	public class MainForm : Form
	{
		private ComboBox m_cboFunction = new ComboBox(), m_cboFrom = new ComboBox(), m_cboTo = new ComboBox();
		private TextBox m_txtValue = new TextBox(), m_txtInterval = new TextBox(), m_txtDate = new TextBox();
		private ListViewEx m_lstResults = new ListViewEx();
		private DigitalTimerCtrl m_Timer = new DigitalTimerCtrl();
		private ValmebexProgressBar m_Progress = new ValmebexProgressBar();

		public MainForm()
		{
			Text = "Common libraries example";
			ClientSize = new Size(820, 560);

			PropertiesControl objProperties = new PropertiesControl();
			objProperties.SetBounds(8, 8, 520, 200);
			TreeNode trnInput = objProperties.AddCategory("Input");
			Control objUnits = objProperties.AddPage(trnInput, UnitsPage());
			// Page only lays out the given text box and wires the given handler to its Go button.
			objProperties.AddPage(trnInput, Page("Reading interval", "Interval, e.g. 15 minutes", m_txtInterval, "15 minutes", OnInterval));
			objProperties.AddPage(trnInput, Page("Logger time", "Date and time, dd/MM/yyyy HH:mm:ss", m_txtDate, "30/01/2004 12:30:00", OnDate));
			trnInput.ExpandAll();
			objProperties.DockFillPages = true;
			// Selecting the units page makes it the one shown first.
			objProperties.SelectedPage = objUnits;
			Controls.Add(objProperties);

			SelectionControl objSelection = new SelectionControl();
			objSelection.SetBounds(536, 8, 276, 200);
			objSelection.Add("Location", new LabelEx { Text = GeneralSettings.LocationSettings.GetDefaultPath(), AutoSize = true });
			objSelection.Add("Status", new StatusControl { Title = "Signal", Good = 70, Bad = 20 });
			Controls.Add(objSelection);

			m_lstResults.SetBounds(8, 216, 520, 250);
			m_lstResults.View = View.Details;
			m_lstResults.Columns.Add("Input", 200);
			m_lstResults.Columns.Add("Result", 300);
			Controls.Add(m_lstResults);

			m_Timer.SetBounds(536, 216, 276, 60);
			m_Timer.ClockType = ClockType.StopWatch;
			Controls.Add(m_Timer);
			m_Progress.SetBounds(536, 284, 276, 24);
			Controls.Add(m_Progress);
			Controls.Add(new ValmebexLabel { Text = "Results are listed on the left.", Location = new Point(536, 316), AutoSize = true });

			Button btnMessages = new Button { Text = "Messages...", Location = new Point(8, 476), Width = 100 };
			btnMessages.Click += delegate
			{
				string[] arrLines = new string[m_lstResults.Items.Count];
				for (int i = 0; i < arrLines.Length; i++)
					arrLines[i] = m_lstResults.Items[i].Text + " = " + m_lstResults.Items[i].SubItems[1].Text;
				new ListMsgBox(arrLines, "Results").Show(this);
			};
			Controls.Add(btnMessages);
			// The stopwatch starts only once the form is loaded, not in the constructor.
			Load += delegate { m_Timer.Start(); };
		}

		private Control UnitsPage()
		{
			Panel pnl = new Panel { Text = "Units" };
			foreach (LoggingFunctionEnum e in new[] { LoggingFunctionEnum.Flow, LoggingFunctionEnum.Pressure, LoggingFunctionEnum.Volume, LoggingFunctionEnum.Temperature })
				m_cboFunction.Items.Add(e);
			m_cboFunction.SelectedIndexChanged += delegate
			{
				m_cboFrom.Items.Clear();
				m_cboTo.Items.Clear();
				// Both unit lists are refilled from the chosen function, so a stale unit from
				// another function cannot be converted.
				foreach (DataUnitsType u in DataUnitsType.UnitsFromDataType((LoggingFunctionEnum)m_cboFunction.SelectedItem))
				{
					m_cboFrom.Items.Add(u);
					m_cboTo.Items.Add(u);
				}
				m_cboFrom.SelectedIndex = m_cboTo.SelectedIndex = 0;
			};
			m_cboFrom.DropDownStyle = m_cboTo.DropDownStyle = ComboBoxStyle.DropDownList;
			// This is set after the handler is attached, so the handler runs once here and fills
			// the From and To lists before the page is shown.
			m_cboFunction.SelectedIndex = 0;
			m_txtValue.Text = "1";
			Control[] arr = { m_cboFunction, m_txtValue, m_cboFrom, m_cboTo };
			for (int i = 0; i < arr.Length; i++)
			{
				arr[i].SetBounds(8, 8 + i * 28, 200, 24);
				pnl.Controls.Add(arr[i]);
			}
			Button btn = new Button { Text = "Convert", Location = new Point(216, 36) };
			btn.Click += delegate
			{
				Run(m_txtValue.Text + " " + m_cboFrom.Text, delegate
				{
					DataUnitsEnum eFrom = (DataUnitsType)m_cboFrom.SelectedItem, eTo = (DataUnitsType)m_cboTo.SelectedItem;
					// The input is parsed in the PC's culture but printed in LoggerCulture.
					// "0.####" keeps at most four decimals, so 1.23456 prints as 1.2346.
					decimal mResult = DataUnitsType.ConvertUnits(decimal.Parse(m_txtValue.Text, System.Globalization.CultureInfo.CurrentCulture), eFrom, eTo);
					return mResult.ToString("0.####", LoggerCulture.Instance) + " " + DataUnitsType.GetDescription(eTo);
				});
			};
			pnl.Controls.Add(btn);
			return pnl;
		}

		private Control Page(string strTitle, string strLabel, TextBox txt, string strDefault, EventHandler onGo)
		{
			Panel pnl = new Panel { Text = strTitle };
			pnl.Controls.Add(new Label { Text = strLabel, Location = new Point(8, 10), AutoSize = true });
			txt.SetBounds(8, 32, 200, 24);
			txt.Text = strDefault;
			pnl.Controls.Add(txt);
			Button btn = new Button { Text = "Go", Location = new Point(216, 32) };
			btn.Click += onGo;
			pnl.Controls.Add(btn);
			return pnl;
		}

		private void OnInterval(object sender, EventArgs e)
		{
			Run(m_txtInterval.Text, delegate
			{
				ReadingInterval objInterval = ReadingInterval.Parse(m_txtInterval.Text);
				return objInterval.GetTimeSpan().TotalSeconds + " s (" + objInterval + ")";
			});
		}

		private void OnDate(object sender, EventArgs e)
		{
			Run(m_txtDate.Text, delegate
			{
				JulianConversion objJulian = new JulianConversion();
				int iSecs = objJulian.StrToJulSecs(m_txtDate.Text);
				return iSecs + " s since 1976 = " + objJulian.JulianToDateTime(iSecs).ToString("dd/MM/yyyy HH:mm") +
					", logger word 0x" + objJulian.GetTimeLoggerFormat(iSecs).ToString("X8");
			});
		}

		private void Run(string strInput, Func<string> call)
		{
			string strResult;
			// Any exception becomes an "Error: ..." row, so bad input never ends the program.
			try { strResult = call(); }
			catch (Exception ex) { strResult = "Error: " + ex.Message; }
			// Rows are inserted at index 0, so the newest result is on top.
			m_lstResults.Items.Insert(0, new ListViewItem(new[] { strInput, strResult }));
			// Each row adds 10, capped at 100: 3 rows give 30, and 12 rows give 100.
			m_Progress.CurrentValue = Math.Min(100, m_lstResults.Items.Count * 10);
		}

		/// <summary>
		/// Windows Forms needs the UI thread in a single-threaded apartment for its COM-based
		/// parts, such as the clipboard and the common dialogs.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
