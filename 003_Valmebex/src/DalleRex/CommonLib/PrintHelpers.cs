using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Text;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	#region PrintHelpers

	/// <summary>
	/// Helper for printing and previewing paged reports with headers, footers and a title.
	/// </summary>
	public class PrintHelpers
	{
		public const string FONT = "Arial";

		public const double TABLE_ROW_MULIPLIER = 2;
		public const double HEADER_MULIPLIER = 1.25;

		public const int FOOTER_OFFSET = 50;
		public const double TITLE_MULIPLIER = 3;

		#region PageSetup eventargs
		/// <summary>
		/// Defines the event arguments used in the PageSetupEvent(s).
		/// </summary>
		public class PageSetupEventArgs:EventArgs 
		{ 
			/// <summary>
			/// Graphics object used for measuring page(s).
			/// </summary>
			public readonly Graphics Graphics = null;

			/// <summary>
			/// The number of pages required for printing.
			/// </summary>
			public int NumPages=0;

			/// <summary>
			/// A bounds rectangle for each page.
			/// </summary>
			public Rectangle Bounds = new Rectangle();   

			/// <summary>
			/// PageSetupEventArgs constructor.
			/// </summary>
			/// <param name="objGraphics">Graphics object used with measuring page(s).</param>
			/// <param name="rcBounds">Bounds for each page.</param>
			public PageSetupEventArgs(Graphics objGraphics, Rectangle rcBounds)
			{
				Graphics = objGraphics;
				Bounds = rcBounds;
			}
		}

		/// <summary>
		/// A delegate which specifies the signature of the page setup event handler.
		/// </summary>
		public delegate void PageSetupEventHandler(object sender, ref PageSetupEventArgs e);
		/// <summary>
		/// Occurs when page setup is required of this print job.
		/// </summary>
		public event PageSetupEventHandler PageSetupEvent = null;

		#endregion PageSetup eventargs

		#region PrintReport eventargs
		/// <summary>
		/// Defines the event arguments used in the PrintReportEvent(s)
		/// </summary>
		public class PrintReportEventArgs:EventArgs 
		{
			/// <summary>
			/// Graphics used to print the page.
			/// </summary>
			public readonly Graphics Graphics = null;

			/// <summary>
			/// Bounds of the page.
			/// </summary>
			public readonly Rectangle Bounds = new Rectangle();   

			/// <summary>
			/// Determines if this is a page measure event, used to determine the 
			/// total numbers of pages required.
			/// </summary>
			public readonly bool MeasureOnly = false;

			/// <summary>
			/// PrintReportEventArgs constructor.
			/// </summary>
			/// <param name="objGraphics">Graphics used to print the page.</param>
			/// <param name="rcBounds">Bounds used to print the page.</param>
			/// <param name="bMeasureOnly">Specifies whether this is a page measure, or a actual page print.</param>
			public PrintReportEventArgs(Graphics objGraphics, Rectangle rcBounds, bool bMeasureOnly)
			{
				Graphics = objGraphics;
				Bounds = rcBounds;
				MeasureOnly = bMeasureOnly;
			}

		}

		/// <summary>
		/// Defines the delegate event handler signature used for the Print event.
		/// </summary>
		public delegate void PrintReportEventHandler(object sender, PrintReportEventArgs e);

		/// <summary>
		/// Defines the event handler for the Print event.
		/// </summary>
		public event PrintReportEventHandler PrintReportEvent = null;

		#endregion PrintReport eventargs

		#region Fonts
		/// <summary>
		/// Header font used for headers/footers.
		/// </summary>
		public readonly Font HeaderFont = new Font(FONT, 8);
		/// <summary>
		/// Title Font.
		/// </summary>
		public readonly Font TitleFont = new Font(FONT, 20);
		#endregion Fonts

		#region Brushes
		/// <summary>
		/// Printbrush used for drawing.
		/// </summary>
		public readonly SolidBrush PrintBrush = new SolidBrush(Color.Black);
		#endregion Brushes

		#region Pen
		/// <summary>
		/// Printpen used for drawing.
		/// </summary>
		public readonly Pen PrintLine = new Pen(Color.Black);
		#endregion Pen

		#region Member variables

		#region Report Page
		private int m_iPageNumber = 0;
		private int m_intSomePagesTo = 0;
		private int m_iNumPages = 0;
		private bool m_bAllowSomePagesPrint = true;
		private Rectangle m_rcPrintBounds = new Rectangle();
		/// <summary>
		/// With a DataGrid or text, the first X items are known. If a single page cope with the X items, next time round
		/// is a waste of time, so increment this value when a page is completed. 
		/// </summary>
		private int m_StartItemIndex = 0;

		/// <summary>
		/// Title of the actual report.
		/// </summary>
		private string m_Title = "";
		#endregion Report Page

		#region Header/Footer Information
		/// <summary>
		/// Free text that completes the entire left header string.
		/// </summary>
		private string m_HeaderLeftText = DateTime.Now.ToString("d MMMM yyyy");
		/// <summary>
		/// Free text that completes the entire center header string.
		/// </summary>
		private string m_HeaderCenterText = "";
		/// <summary>
		/// Free text that completes the entire right header string.
		/// </summary>
		private string m_HeaderRightText = "DalleRex";

		private string m_FooterLeftText = "";

		private bool m_ShowCurrentPageDetails = true;
		/// <summary>
		/// Free text that completes the entire right footer string.
		/// </summary>
		private string m_FooterRightText = "© 2004-" + DateTime.Today.Year.ToString() + " Valmebex Ltd";		
		#endregion

		#region Misc members
		private PageSettings objEventClickPageSettings = new PageSettings();
		private ResourceManager resourceManager = new ResourceManager("DalleRex.CommonLib.Language",Assembly.GetExecutingAssembly());

		private Font m_objReportFont = new Font(PrintHelpers.FONT, 12);
		#endregion Misc members
		#endregion Member Variables

		#region Properties
        /// <summary>
        /// Gets or sets the report font.
        /// </summary>
        public Font ReportFont
        {
            get { return m_objReportFont; }
            set { m_objReportFont = value; }
        }

		/// <summary>
		/// The current page being printed.
		/// </summary>
		public int CurrentPage
		{
			get{return m_iPageNumber;}
		}
		/// <summary>
		/// Get/Set allow some of the pages to be printed, before the entire data complete.
		/// </summary>
		public bool AllowSomePagesPrint
		{
			get { return m_bAllowSomePagesPrint;	}
			set { m_bAllowSomePagesPrint = value;	}
		}
		/// <summary>
		/// Gets the printer paper printable bounds.
		/// </summary>
		public Rectangle PrintBounds
		{
			get { return m_rcPrintBounds; }
		}

		#region Report Pages
		/// <summary>
		/// Gets or sets the starting item index used for printing.
		/// </summary>
		public int StartItemIndex
		{
			get { return m_StartItemIndex; }
			set { m_StartItemIndex = value; }
		}
		/// <summary>
		/// Gets or sets title of the report.
		/// </summary>
		public string Title
		{
			get{ return m_Title;}
			set{ m_Title = value;}
		}
		#endregion Report Pages

		#region Header Properties
		/// <summary>
		/// Gets or sets free text drawn in the left section of the header.
		/// </summary>
		public string HeaderLeftText
		{
			get{ return m_HeaderLeftText;}
			set{ m_HeaderLeftText = value;}
		}
		/// <summary>
		/// Gets or sets free text drawn in the center section of the header.
		/// </summary>
		public string HeaderCenterText
		{
			get{ return m_HeaderCenterText;}
			set{ m_HeaderCenterText = value;}
		}
		/// <summary>
		/// Gets or sets free text drawn in the right section of the header.
		/// </summary>
		public string HeaderRightText
		{
			get{ return m_HeaderRightText;}
			set{ m_HeaderRightText = value;}
		}

		#endregion Header Properties

		#region Footer Properties
		/// <summary>
		/// Gets or sets free text drawn in the left section of the footer.
		/// </summary>
		public string FooterLeftText
		{
			get{ return m_FooterLeftText;}
			set{ m_FooterLeftText = value;}
		}
		/// <summary>
		/// Gets or sets whether to show the current page details.<br></br>
		/// If the set value here equals true then the current page details 
		/// will show in the center of the footer.
		/// </summary>
		public bool ShowCurrentPageDetails
		{
			get{ return m_ShowCurrentPageDetails;}
			set{ m_ShowCurrentPageDetails = value;}
		}
		/// <summary>
		/// Gets or sets free text drawn in the right section of the footer.
		/// </summary>
		public string FooterRightText
		{
			get{ return m_FooterRightText;}
			set{ m_FooterRightText = value;}
		}
		#endregion Footer Properties
		
		#endregion Properties

		#region Constructors

		/// <summary>
		/// The Print Helper constructor takes the title, which will be displayed under the report header.
		/// </summary>
		public PrintHelpers(string strTitle)
		{
			Title = strTitle;
		}
		#endregion Constructors

		#region Events

		/// <summary>
		/// Class printing event. Which occurs prior to printing anything.
		/// </summary>
		/// <param name="sender">Event Sender</param>
		/// <param name="e">Event Args</param>
		private void objPrintDocument_BeginPrint(object sender, PrintEventArgs e)
		{
			// Every counter and the cached bounds are reset here, so a document that is printed
			// again (for example from the preview and then from its Print button) measures and
			// numbers pages from the start.
			m_iPageNumber = 0;
			m_iNumPages = 0;
			m_intSomePagesTo = 0;
			StartItemIndex = 0;
			m_rcPrintBounds = new Rectangle();
		}
		
		/// <summary>
		/// Main Print Event ::
		/// This event is called for every page that is to be printed. It also measures the page first 
		/// to Call/Calculate everything first before printing [Only prints pages once].
		/// </summary>
		/// <param name="sender">Event Sender</param>
		/// <param name="e">Event Args</param>
		private void objPrintDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			m_iPageNumber++;

			#region Measure Page
			// Print bounds are measured only on the first page of a job; BeginPrint resets them to
			// empty so each new job measures again.
			if (m_rcPrintBounds.IsEmpty)
			{			
				//Don't rely on MarginBounds because they sometimes are invalid. 
				PrinterBounds objPBounds = new PrinterBounds(e);
				m_rcPrintBounds = objPBounds.Bounds;
			}

			//Draw Header, if any text is found
			int iHeaderHeight = DrawHeader(e.Graphics, m_rcPrintBounds, HeaderLeftText, HeaderCenterText, HeaderRightText);

			// This footer call is made to learn the footer height before the body area is
			// computed. On the first page the page count is still zero, so the page text is left
			// empty here and drawn later by the second DrawFooter call.
			int iFooterHeight = DrawFooter(e.Graphics, m_rcPrintBounds, FooterLeftText, 
				(ShowCurrentPageDetails && m_iNumPages > 0)? "Page " + m_iPageNumber + " / " + m_iNumPages:"", FooterRightText);

			// The title sits directly below the header, so the header height is passed as its top
			// offset. The returned title height is taken out of the body area.
			int iOffset = DrawTitle(e.Graphics, m_rcPrintBounds, iHeaderHeight, Title);

			//Get adjusted bounds
			Rectangle rcBounds2 = new Rectangle(m_rcPrintBounds.Left, 
												m_rcPrintBounds.Top + iHeaderHeight + iOffset,
												m_rcPrintBounds.Width, 
												m_rcPrintBounds.Height - iHeaderHeight - iOffset - iFooterHeight);

			// A page count of zero means this is the first page of the job, so the page setup
			// event runs once per job to find the total number of pages. A handler must be
			// attached before printing, because the event is invoked without a null check.
			if(m_iNumPages==0)
			{
				PageSetupEventArgs pageSetupArgs = new PageSetupEventArgs(e.Graphics, rcBounds2);
				PageSetupEvent(this, ref pageSetupArgs);

				m_iNumPages = pageSetupArgs.NumPages;

				//if only some pages need printing, need to alter page count...
				if(e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages)
				{
					// In SomePages mode, printing stops at ToPage instead of at the measured page
					// count.
					m_intSomePagesTo   = e.PageSettings.PrinterSettings.ToPage;

					//Measure the pages before the first page to print
					for(int iPage = 1; iPage < e.PageSettings.PrinterSettings.FromPage; iPage++)
						PrintReportEvent(this, new PrintReportEventArgs(e.Graphics, rcBounds2, true));
		
					//The real number of pages is adjusted here!!!
					m_iPageNumber = e.PageSettings.PrinterSettings.FromPage;
				}
			}

			// This is the second footer draw, now that the page count is known. The right text is
			// left empty because the first call already drew it.
			DrawFooter(e.Graphics, m_rcPrintBounds, FooterLeftText, 
				ShowCurrentPageDetails?"Page " + m_iPageNumber + " / " + m_iNumPages:"", "");
			#endregion Measure Page

			//Print Page
			PrintReportEvent(this, new PrintReportEventArgs(e.Graphics, rcBounds2, false));

			// HasMorePages keeps the page events coming until the page counter reaches the last
			// page. That is the measured total for AllPages, or ToPage for any other range.
			if (e.PageSettings.PrinterSettings.PrintRange == PrintRange.AllPages)
				e.HasMorePages = (m_iPageNumber < m_iNumPages);
			else
				e.HasMorePages = (m_iPageNumber < m_intSomePagesTo);
		}
		#endregion Events

		#region Methods

		/// <summary>
		/// Loads from disk the printer config and applys it to the page settings given. If no printer is
		/// associated with this current user then it is set to the default printer.
		/// </summary>
		/// <param name="strPrintDescription">Appdata sub folder to store printer info</param>
		/// <param name="objPageSettings">Page settings currently used with this print job.</param>
		/// <returns>Returns whether there has been a config file loaded.</returns>
		public static bool LoadPrinterConfig(string strPrintDescription, ref PageSettings objPageSettings)
		{
			// Page settings that the caller already supplies are returned untouched and count as
			// loaded. Only a null argument causes a read from the config file.
			bool blnHasPageSettings = (objPageSettings != null);
			if(!blnHasPageSettings)
			{
				objPageSettings = new PageSettings();
				ConfigFile objConfig = new ConfigFile();

				System.Xml.XmlElement xmlConfig = objConfig.GetXMLElement(strPrintDescription);
				if(xmlConfig != null)
				{
					System.Xml.XmlElement xmlElement = xmlConfig.SelectSingleNode("DefaultPrinter") as System.Xml.XmlElement;
					if(xmlElement != null)
					{
						objPageSettings.PrinterSettings.PrinterName = xmlElement.GetAttribute("name");
					}

					xmlElement = xmlConfig.SelectSingleNode("PageSetup") as System.Xml.XmlElement;
					if(xmlElement != null)
					{
						// The current margins are formatted as the fallback, so a PageSetup
						// element with no margins attribute keeps them. A margins attribute with
						// fewer than four comma-separated integers throws here.
						string strValues = string.Format("{0},{1},{2},{3}", 
							objPageSettings.Margins.Left, 
							objPageSettings.Margins.Top, 
							objPageSettings.Margins.Right, 
							objPageSettings.Margins.Bottom);


						if(xmlElement.HasAttribute("margins")) strValues = xmlElement.GetAttribute("margins");
                        string[] sa_Values = strValues.Split(',');

						objPageSettings.Margins.Left = int.Parse(sa_Values[0]);
						objPageSettings.Margins.Top = int.Parse(sa_Values[1]);
						objPageSettings.Margins.Right = int.Parse(sa_Values[2]);
						objPageSettings.Margins.Bottom = int.Parse(sa_Values[3]);

						if(xmlElement.HasAttribute("orientation")) 
						{
							objPageSettings.Landscape = (xmlElement.GetAttribute("orientation") == "Landscape");
							// This method returns true only when an orientation attribute was
							// found. A printer name or margins on their own still give false, even
							// though they have been applied.
							blnHasPageSettings = true;
						}
					}
				}
			}
			return blnHasPageSettings;
		}
		/// <summary>
		/// Save a printer config which contains default printer, page bound and page orientation.
		/// </summary>
		/// <param name="strPrintDescription">sub folder within AppData</param>
		/// <param name="objPageSettings">page settings to save in config</param>
		public static void SavePrinterConfig(string strPrintDescription, ref PageSettings objPageSettings)
		{
			ConfigFile objConfig = new ConfigFile();
			System.Xml.XmlElement xmlConfig = objConfig.GetXMLElement(strPrintDescription);
			// The element for this description is created on first save. DefaultPrinter and
			// PageSetup are reused if present, so repeated saves overwrite values rather than add
			// duplicates.
			if(xmlConfig == null) xmlConfig = objConfig.CreateElement(strPrintDescription);

			System.Xml.XmlElement xmlPrinterRoot = xmlConfig.SelectSingleNode("DefaultPrinter") as System.Xml.XmlElement;
			if(xmlPrinterRoot == null) xmlPrinterRoot = xmlConfig.AppendChild(objConfig.CreateElement("DefaultPrinter")) as System.Xml.XmlElement;
			xmlPrinterRoot.SetAttribute("name",objPageSettings.PrinterSettings.PrinterName);

			System.Xml.XmlElement xmlPageRoot = xmlConfig.SelectSingleNode("PageSetup") as System.Xml.XmlElement;
			if(xmlPageRoot == null) xmlPageRoot = xmlConfig.AppendChild(objConfig.CreateElement("PageSetup")) as System.Xml.XmlElement;
			xmlPageRoot.SetAttribute("margins",string.Format("{0},{1},{2},{3}", 
				objPageSettings.Margins.Left, 
				objPageSettings.Margins.Top, 
				objPageSettings.Margins.Right, 
				objPageSettings.Margins.Bottom));
			xmlPageRoot.SetAttribute("orientation", objPageSettings.Landscape?"Landscape":"Portrait");

			objConfig.SetXMLElement(xmlConfig);
		}

		/// <summary>
		/// Shrink report font down half a point.
		/// </summary>
		public void ShrinkReportFont()
		{
			// Each call makes a new font half a point smaller. The size is not bounded here, so
			// repeated calls will eventually reach an invalid size and the Font constructor will
			// throw.
			m_objReportFont = new Font(PrintHelpers.FONT, m_objReportFont.Size - 0.5f);
		}

		/// <summary>
		/// Gets the standard row height based upon the report font size.
		/// </summary>
		/// <returns>A height value for a single row in a table.</returns>
		public int GetTableRowHeight()
		{
			// Row height is twice the font line height. For example, a font height of 19 gives a
			// row height of 38.
			return (int) (ReportFont.Height * TABLE_ROW_MULIPLIER);
		}

		/// <summary>
		/// Main printroport function to print PreviewDialog or actual page. 
		/// </summary>
		/// <param name="objPageSettings">Contains the PageSettings information required to setup a page to be printed.</param>
		/// <param name="bPreview">Specifies whether to preivew the report, or print straight away.</param>
		/// <param name="objIcon">Form icon used for the preview print dialog</param>
		/// <returns>Return value help update a page setting outside this class which might for example, have saved
		/// the printer settings its self.</returns>
		public PageSettings PrintReport(PageSettings objPageSettings, bool bPreview, Icon objIcon)
		{
			try
			{
				PrintDocument objPrintDocument = new PrintDocument();
				objPrintDocument.PrinterSettings = objPageSettings.PrinterSettings;
				objPrintDocument.DocumentName = Title;
				// StandardPrintController prints without the progress dialog that the default
				// controller shows.
				objPrintDocument.PrintController = new StandardPrintController();
				objPrintDocument.DefaultPageSettings = objPageSettings;

				//Attach Document events
				objPrintDocument.PrintPage	 += new System.Drawing.Printing.PrintPageEventHandler(this.objPrintDocument_PrintPage);
				objPrintDocument.BeginPrint	 += new System.Drawing.Printing.PrintEventHandler(this.objPrintDocument_BeginPrint);

				//Print the report out
				if(bPreview)
				{
					PrintPreviewDialog objPrintPreview = new PrintPreviewDialog();			
					objPrintPreview.Icon = objIcon;
					objPrintPreview.Document = objPrintDocument;
					objPrintPreview.WindowState = FormWindowState.Maximized;

					ToolStripButton objPrintButton = new ToolStripButton();
					objPrintButton.ToolTipText = resourceManager.GetString("srPrint") + "...";
					objPrintButton.ImageIndex = 0;
					objPrintButton.Visible = true;
					objPrintButton.Tag="Print";

					// The built-in preview Print button is found by its tooltip, which is the
					// localized srPrint string, and swapped for a button tagged "Print". That
					// button opens the print dialog instead of printing straight away. If the
					// tooltip does not match, the original button stays in place.
					for(int i=0;i<objPrintPreview.Controls.Count;i++)
					{
						if(objPrintPreview.Controls[i].GetType() == typeof(ToolStrip))
						{
							ToolStrip objToolStrip = objPrintPreview.Controls[i] as ToolStrip;
							for(int j=0;j<objToolStrip.Items.Count;j++)
							{
								if(objToolStrip.Items[j].ToolTipText == resourceManager.GetString("srPrint"))
								{
									objToolStrip.Items.RemoveAt(j);
									objToolStrip.Items.Add(objPrintButton);
								}
							}

							objToolStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.myTool_ButtonClick);
						}
					}

					// The settings are kept in a field because the toolbar click handler has no
					// other route back to them.
					objEventClickPageSettings = objPageSettings;
					objPrintPreview.ShowDialog();

				}
				else
					CreatePrintingDialog(objPrintDocument,objPageSettings);

			}
			catch
			{
				ModelessMessageBox.Show(resourceManager.GetString("strNoPrinterMsg"));
			}
			return objPageSettings;
		}
		
		#region Support Functions
		/// <summary>
		/// Draw the title of a report under the header correctly aligned in the center of the page.
		/// </summary>
		/// <param name="objGraphics">Graphics used to print on</param>
		/// <param name="rcBounds">Page bounds which should match the actual printed size of the page.</param>
		/// <param name="iOffset">The offset from the top of the page where the title should be.</param>
		/// <param name="strTitle">The title to be printed.</param>
		/// <returns>The height value of the title.</returns>
		private int DrawTitle(Graphics objGraphics, Rectangle rcBounds, int iOffset, string strTitle)
		{
			// The title band is three title-font lines high, and the text is centred in it both
			// ways.
			Rectangle rcTitleBounds = new Rectangle(rcBounds.Left, 
				rcBounds.Top + iOffset,
				rcBounds.Width, 
				(int) (TitleFont.Height * TITLE_MULIPLIER) );

			StringFormat objStringFormat = new StringFormat();
			objStringFormat.LineAlignment = StringAlignment.Center;
			objStringFormat.Alignment = StringAlignment.Center;
					
			objGraphics.DrawString(strTitle, TitleFont, PrintBrush, rcTitleBounds, objStringFormat);

			return rcTitleBounds.Height;
		}

		/// <summary>
		/// Draw a page header. This function draws text on the left, in the middle and on the right
		/// of the header section.
		/// </summary>
		/// <param name="objGraphics">Graphics used to print on</param>
		/// <param name="rcBounds">Page bounds which should match the actual printed size of the page.</param>
		/// <param name="strLeft">Text to draw in the header on the left of the header section.</param>
		/// <param name="strMid">Text to draw in the header on the middle of the header section.</param>
		/// <param name="strRight">Text to draw in the header on the right of the header section.</param>
		/// <returns>The height value of the header.</returns>
		private int DrawHeader(Graphics objGraphics, Rectangle rcBounds, string strLeft, string strMid, string strRight)
		{
			StringFormat objStringFormat = new StringFormat();
			objStringFormat.LineAlignment = StringAlignment.Center;

			//Draw Header
			Rectangle rcHeaderBounds = new Rectangle(rcBounds.Left, rcBounds.Top, 
				rcBounds.Width, (int) (HeaderFont.Height * HEADER_MULIPLIER) );

			//Draw left
			if(strLeft.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Near;
				// Five leading spaces inset the left text from the edge; the right text gets five
				// trailing spaces to match.
				objGraphics.DrawString("     " + strLeft, HeaderFont, PrintBrush, rcHeaderBounds, objStringFormat);
			}

			//Draw mid
			if(strMid.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Center;					
				objGraphics.DrawString(strMid,HeaderFont, PrintBrush, rcHeaderBounds, objStringFormat);
			}

			//Draw right
			if(strRight.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Far;
				objGraphics.DrawString(strRight + "     ",HeaderFont, PrintBrush, rcHeaderBounds, objStringFormat);
			}

			return rcHeaderBounds.Height;
		}

		/// <summary>
		/// Draw a page footer. This function draws text on the left of the page, the middle can be
		/// used to show the page number. The right text can be page information such as who printed it.
		/// </summary>
		/// <param name="objGraphics">Graphics used to print on</param>
		/// <param name="rcBounds">Page bounds which should match the actual printed size of the page.</param>
		/// <param name="strLeft">Text to draw in the footer on the left of the footer section.</param>
		/// <param name="strMid">Text to draw in the footer on the middle of the footer section.</param>
		/// <param name="strRight">Text to draw in the footer on the right of the footer section.</param>
		/// <returns>The height value of the footer.</returns>
		private int DrawFooter(Graphics objGraphics, Rectangle rcBounds, string strLeft, string strMid, string strRight)
		{
			//Draw Footer
			Rectangle rcFooterBounds = new Rectangle(rcBounds.Left, rcBounds.Bottom - (int) (HeaderFont.Height * HEADER_MULIPLIER), 
				rcBounds.Width, (int) (HeaderFont.Height * HEADER_MULIPLIER) );

			StringFormat objStringFormat = new StringFormat();
			objStringFormat.LineAlignment = StringAlignment.Center;

			//Draw left
			if(strLeft.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Near;
				objGraphics.DrawString("     " + strLeft, HeaderFont, PrintBrush, rcFooterBounds, objStringFormat);
			}
			//Draw mid
			if(strMid.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Center;					
				objGraphics.DrawString(strMid,HeaderFont, PrintBrush, rcFooterBounds, objStringFormat);
			}
			//Draw right
			if(strRight.Length > 0)
			{
				objStringFormat.Alignment = StringAlignment.Far;
				objGraphics.DrawString(strRight + "     ",HeaderFont, PrintBrush, rcFooterBounds, objStringFormat);
			}

			return rcFooterBounds.Height;
		}

		/// <summary>
		/// The Report toolbar button clicked, print the report. 
		/// NOTE: If this preview provided in CommonLib is used for any other purpose other than printing, then 
		/// the buttons tolltips must be changed to the enumerated value instead. For translation available within preview.
		/// </summary>
		/// <param name="sender">Event Sender</param>
		/// <param name="e">Event Args</param>
		private void myTool_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
		{
			//Catch print action
			if(e.ClickedItem.Tag as string == "Print")
			{
				PrintDocument objPrintDocument = new PrintDocument();
				objPrintDocument.PrinterSettings = objEventClickPageSettings.PrinterSettings;
				objPrintDocument.DocumentName = Title;
				objPrintDocument.PrintController = new StandardPrintController();
				objPrintDocument.DefaultPageSettings = objEventClickPageSettings;

				//Attach Document events
				objPrintDocument.PrintPage	 += new System.Drawing.Printing.PrintPageEventHandler(this.objPrintDocument_PrintPage);
				objPrintDocument.BeginPrint	 += new System.Drawing.Printing.PrintEventHandler(this.objPrintDocument_BeginPrint);

				CreatePrintingDialog(objPrintDocument,objEventClickPageSettings);
			}
		}

		/// <summary>
		/// Creates and displays a printer dialog. Allows printer settings to be selected.
		/// </summary>
		/// <param name="a_objPrintDocument">Print Document used to print the page</param>
		/// <param name="a_objPageSettings">Page settings used to print the page</param>
		private void CreatePrintingDialog(PrintDocument a_objPrintDocument, PageSettings a_objPageSettings)
		{
			//Show dialog with pages not selected
			PrintDialog printInvokeDialog = new PrintDialog();
			printInvokeDialog.Document = a_objPrintDocument;
			// Page ranges are offered only when the page count is known and above one. A fresh
			// instance has a page count of zero, so on a direct print the range choice is switched
			// off.
			printInvokeDialog.AllowSomePages =  (m_iNumPages>1 && m_bAllowSomePagesPrint);

			printInvokeDialog.PrinterSettings.FromPage = printInvokeDialog.PrinterSettings.MinimumPage = 1;
			if(printInvokeDialog.AllowSomePages)
				printInvokeDialog.PrinterSettings.ToPage = printInvokeDialog.PrinterSettings.MaximumPage = m_iNumPages;
			else
				printInvokeDialog.PrinterSettings.ToPage = printInvokeDialog.PrinterSettings.MaximumPage = 2;

			if(printInvokeDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				a_objPrintDocument.Print();
				// The print range is reset after printing, so a later job does not carry over a
				// SomePages choice.
				printInvokeDialog.PrinterSettings.DefaultPageSettings.PrinterSettings.PrintRange = PrintRange.AllPages;
			}
		}
		#endregion


		#endregion Methods

	}
	#endregion PrintHelpers
}
