/*
 * Backs the map page. It points an embedded web view at a hosted map page for this installation's
 * id and culture. It lists the loggers of the chosen group that have epochs with sound files in a
 * date range, and it produces deployment reports as PDF or CSV. Changing SelectedGroup, StartDate
 * or EndDate stops audio playback and rebuilds LoggerCollection through GetLoggers, which also
 * posts the chosen batch id through the Mediator. The DisableMap and CannotNavigate messages
 * posted while the page is built are paired with EnableMap in OnNavigateAway and with CanNavigate
 * in SetBusyForPage(false).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valmebex.Utilities;
using Valmebex.MVVM.Messaging;
using System.Linq;
using Valmebex.MVVM;
using Valmebex.MicroPhocus;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Foundation;
using FireSharp;
using FireSharp.Config;
using FireSharp.Response;
using FireSharp.EventStreaming;
using Valmebex.MicroPhocus.Application.HelpViewModels;
using Valmebex.MicroPhocus.Application.Reporting;
using System.Data.SqlClient;
using System.Windows;
using GeneralSettings;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using iTextSharp.text;
using System.Threading;
using iTextSharp.text.pdf;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    public class MapViewModel : WorkspaceViewModel
    {
        private SynchronizationContext m_context;
        /// <summary>
        /// The SynchronizationContext handed to the constructor; every ContextCollection built here
        /// (the logger list and each logger's epoch list) is bound to it.
        /// </summary>
        public SynchronizationContext m_Context;
        //Constants
        private const string TAG = "WebTest ViewModel";

        public string FirebaseId;
        /// <summary>
        /// Disposed in OnNavigateAway when it is not null.
        /// </summary>
        public EventStreamResponse response;

        private Uri m_WebView;
        /// <summary>
        /// Address of the hosted map page; the setter raises PropertyChanged so the bound view sees
        /// the new address.
        /// </summary>
        public Uri WebView
        {
            get { return m_WebView; }
            set
            {
                m_WebView = value;
                OnPropertyChanged(() => WebView);
            }
        }

        private DateTime m_ReportDate;
        /// <summary>
        /// The day the deployment reports cover. The setter also raises DeploymentReportFilename,
        /// because that title is built from this date in dd-MMM-yy form.
        /// </summary>
        public DateTime DeploymentReportDateTime
        {
            get { return m_ReportDate; }
            set
            {
                m_ReportDate = value;
                OnPropertyChanged(() => DeploymentReportDateTime);
                OnPropertyChanged(() => DeploymentReportFilename);
            }
        }

        /// <summary>
        /// The report's title and the folder the save dialog opens in, shown beside the report buttons.
        /// </summary>
        public string DeploymentReportFilename { get { return Properties.Resources.sDeploymentReport + " - " + DeploymentReportDateTime.ToString("dd-MMM-yy"); } }
        /// <summary>
        /// The folder the save dialogs open in, read from LocationSettings on every get; the title
        /// text is DeploymentReportFilename.
        /// </summary>
        public string DeploymentReportPath { get { return LocationSettings.GetPhocusPDFPath(); } }

        /// <summary>
        /// Alias of SelectedGroup used by the report code; setting it goes through SelectedGroup's
        /// setter and so reloads the loggers.
        /// </summary>
        public string Group { get { return SelectedGroup; } set { SelectedGroup = value; } }

        private RelayCommand m_ReportGen;
        /// <summary>
        /// Bound command that builds and saves the PDF report; its parameter is ignored.
        /// </summary>
        public RelayCommand GenerateReportSelected
        {
            get { return m_ReportGen; }
            set
            {
                m_ReportGen = value;
                OnPropertyChanged(() => GenerateReportSelected);
            }
        }

        private RelayCommand m_ReportGenCSV;
        /// <summary>
        /// Bound command that builds and saves the CSV report; its parameter is ignored.
        /// </summary>
        public RelayCommand GenerateReportSelectedCSV
        {
            get { return m_ReportGenCSV; }
            set
            {
                m_ReportGenCSV = value;
                OnPropertyChanged(() => GenerateReportSelectedCSV);
            }
        }

        /// <summary>
        /// Scratch list that CreateDeploymentReportPDF clears and refills on each call, so it only
        /// holds the most recent PDF's rows. GenerateDeploymentReportCSV uses its own local list
        /// instead.
        /// </summary>
        List<DeploymentRecord> deployments = new List<DeploymentRecord>();

        /// <summary>
        /// Constructor
        /// </summary>
        public MapViewModel(SynchronizationContext synContext)
        {
            IsBusy = true;
            string language = System.Globalization.CultureInfo.CurrentCulture.Name;
            PageHelp = new MapHelpViewModel();
            m_Context = synContext;
            LoggerCollection = new ContextCollection<LoggerViewModel>(synContext);
            FirebaseId = LocationSettings.FirebaseId;
            // The page URL carries the installation's id, first=true and the current culture name,
            // such as en-GB.
            WebView = new Uri(string.Format("http://cloud.vendor.example/PhocusHost/Index?id={0}&first={1}&culture={2}", FirebaseId, true, language));

            // Reports default to today. StartDate and EndDate are never set in the constructor, so
            // both are still DateTime.MinValue during the GetLoggers calls below, and the epoch
            // lists fill only once the range is set.
            DeploymentReportDateTime = DateTime.Now;

            GenerateReportSelected = new RelayCommand((p) =>
            {
                GenerateDeploymentReportPDF();
            });

            GenerateReportSelectedCSV = new RelayCommand((p) =>
            {
                GenerateDeploymentReportCSV();
            });

            //Setup map page
            SetBusyForPage(true);
            // Navigation and the map are locked while the page is built; OnNavigateAway re-enables
            // the map and SetBusyForPage(false) re-enables navigation.
            Mediator.PostMessage(MessageKeys.CannotNavigate);
            Mediator.PostMessage(MessageKeys.DisableMap);
            
            Toast n = new Toast();
            n.DisplayName = Properties.Resources.sInitMap;
            Mediator.PostMessage(MessageKeys.ShowToast, n);

            //Get selected group
            BatchDetail group = new BatchDetail();
            // The BatchDetail is handed to the message and its batch_id is read afterwards; -1 is
            // the same no-group value that GetLoggers posts with SelectedGroupChanged.
            Mediator.PostMessage(MessageKeys.GetSelectedGroup, group);
            string groupName = "";
            if (group.batch_id != -1)
            {
                using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
                {
                    try
                    {
                        // If no row has that id, FirstOrDefault returns null and reading
                        // description throws; the catch then leaves groupName empty. Setting
                        // SelectedGroup here already runs GetLoggers once for the group.
                        group = context.BatchDetails.Where(g => g.batch_id == group.batch_id).FirstOrDefault();
                        groupName = group.description;
                        SelectedGroup = groupName;
                    }
                    catch
                    {
                        groupName = "";
                    }
                }
            }
            

            // Runs whether or not a group was found; with an empty name it loads every logger.
            // AddGroups then sets SelectedGroup to the placeholder entry when none was chosen,
            // which runs GetLoggers again.
            GetLoggers(groupName);
            AddGroups();
            IsBusy = false;
        }

        /// <summary>
        /// Declared async void, so callers do not wait. The change is marshalled to the WPF
        /// dispatcher, and only clearing the busy flag posts CanNavigate.
        /// </summary>
        public async void SetBusyForPage(bool Busy)
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                IsBusy = Busy;
                if (!Busy)
                {
                    Mediator.PostMessage(MessageKeys.CanNavigate);
                }
            });

        }

        private List<string> m_GroupNames;
        public List<string> GroupNames
        {
            get { return m_GroupNames; }
            set
            {
                m_GroupNames = value;
                OnPropertyChanged(() => GroupNames);
            }
        }

        private string m_SelectedGroup;
        /// <summary>
        /// Stops and resets any audio playing from the old list before the logger list is rebuilt,
        /// then notifies the view; setting the same value again still reloads.
        /// </summary>
        public string SelectedGroup
        {
            get { return m_SelectedGroup; }
            set
            {
                m_SelectedGroup = value;
                AudioEngine.Instance.StopAndReset();
                GetLoggers(m_SelectedGroup);
                OnPropertyChanged(() => SelectedGroup);
            }
        }

        /// <summary>
        /// Rebuilds the group list from scratch: the placeholder sSelectText first, then every
        /// batch description in the order the database returns them. A duplicated description
        /// appears twice, and GetLoggers resolves it to the first matching batch.
        /// </summary>
        public void AddGroups()
        {
            GroupNames = new List<string>();
            GroupNames.Add(Properties.Resources.sSelectText);
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                foreach(var g in context.BatchDetails)
                {
                    GroupNames.Add(g.description);
                }
            }

            // Only an unset group is replaced by the placeholder, so a group chosen in the
            // constructor survives; this assignment itself reloads all loggers.
            if (SelectedGroup == null)
            {
                SelectedGroup = GroupNames.First();
            }
        }

        /// <summary>
        /// Called when leaving the page. Any error while disposing the event stream is swallowed,
        /// so EnableMap is still posted.
        /// </summary>
        public override void OnNavigateAway()
        {
            try
            {
                if (response != null)
                {
                    response.Dispose();
                }
            }
            catch
            { }

            Mediator.PostMessage(MessageKeys.EnableMap);
        }

        /// <summary>
        /// Rebuilds LoggerCollection for a group name and the StartDate to EndDate range. A null or
        /// empty name, or the placeholder, means all loggers and posts -1; a real name uses the
        /// first batch with that description and posts its id. A name with no matching batch makes
        /// FirstOrDefault return null, and the Loggers access throws.
        /// </summary>
        private void GetLoggers(string SelectedGroupName)
        {
            using (var context = DbAdapter.GetNewAdapter())
            {
                LoggerCollection.Clear();
                // All loggers are read first; the list is replaced below when a group applies.
                List<Logger> loggers = context.Loggers.ToList();
                if ((SelectedGroupName != null) && (SelectedGroupName != "") && (SelectedGroupName != Properties.Resources.sSelectText))
                {
                    loggers = context.BatchDetails.Where(g => g.description == SelectedGroupName).FirstOrDefault().Loggers.ToList();
                    BatchDetail batch = context.BatchDetails.Where(g => g.description == SelectedGroupName).FirstOrDefault();
                    Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)batch.batch_id);
                }
                else
                {
                    Mediator.PostMessage(MessageKeys.SelectedGroupChanged, (int)-1);
                }

                //Foreach logger, add to our list of loggers if it has any Epoches in our date range
                foreach (Logger l in loggers)
                {
                    LoggerViewModel newLogger = new LoggerViewModel();
                    newLogger.Serial = l.serial;
                    newLogger.EpochList = new ContextCollection<EpochViewModel>(m_Context);
                    // Only epochs that have a sound file and whose start lies in the inclusive
                    // range are kept, newest first.
                    foreach (Epoch ep in context.Epoches.Where(p => (p.logger_serial == l.serial) && ((p.sound_file != null) && (p.sound_file != string.Empty)) && (p.start_date_time >= StartDate) && (p.start_date_time <= EndDate)).OrderByDescending(e => e.start_date_time))
                    {
                        EpochViewModel newEp = new EpochViewModel();
                        newEp.EpochID = ep.id;
                        // The displayed time is the start plus 15 minutes, or plus 45 when the
                        // stored duration equals 2700. The Find call below re-reads the same epoch
                        // by id to check that duration. For example, a 10:00 start shows as 10:15,
                        // or as 10:45 for such an epoch.
                        newEp.StartDate = ep.start_date_time.AddMinutes(15);
                        newEp.LCF = ep.lcf;
                        newEp.CNV = ep.cnv;
                        newEp.SoundFilePath = ep.sound_file;
                        newEp.DisplayName = l.SerialTitle;
                        Epoch epoch = context.Epoches.Find(newEp.EpochID);
                        if (epoch != null)
                        {
                            if (epoch.duration == 2700)
                            {
                                newEp.StartDate = ep.start_date_time.AddMinutes(45);
                            }
                        }

                        newLogger.EpochList.Add(newEp);
                    }

                    //Add our logger to the list we show when we have any epoches for our logger
                    if (newLogger.EpochList.Any())
                    {
                        LoggerCollection.Add(newLogger);
                    }
                }
            }
        }

        private DateTime m_StartDate;
        /// <summary>
        /// Changing either end of the range stops playback and reloads the loggers at once. Setting
        /// both ends runs GetLoggers twice, and the first run uses the old value of the other
        /// bound.
        /// </summary>
        public DateTime StartDate
        {
            get { return m_StartDate; }
            set
            {
                m_StartDate = value;
                AudioEngine.Instance.StopAndReset();
                GetLoggers(SelectedGroup);
                OnPropertyChanged(() => StartDate);
            }
        }

        private DateTime m_EndDate;
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set
            {
                m_EndDate = value;
                AudioEngine.Instance.StopAndReset();
                GetLoggers(SelectedGroup);
                OnPropertyChanged(() => EndDate);
            }
        }

        ContextCollection<LoggerViewModel> m_LoggerCollection;
        public ContextCollection<LoggerViewModel> LoggerCollection
        {
            get { return m_LoggerCollection; }
            set
            {
                m_LoggerCollection = value;
                OnPropertyChanged(() => LoggerCollection);
            }
        }

        /// <summary>
        /// Entry point for the PDF command. Any failure while building or saving is logged and
        /// shown in a message box instead of propagating.
        /// </summary>
        public void GenerateDeploymentReportPDF()
        {
            try
            {
                SaveDeploymentReportPDF(CreateDeploymentReportPDF());
            }
            catch (Exception ex)
            {
                Log.Error(TAG, ex);
                System.Windows.Forms.MessageBox.Show("An error occurred while generating the deployment report.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The deployment report of Group's loggers on DeploymentReportDateTime's day, as PDF bytes.
        /// </summary>
        public byte[] CreateDeploymentReportPDF()
        {
                // The loggers come from the batch whose description equals Group when that batch
                // has any; otherwise every logger is used. So the placeholder, an unknown name or
                // an empty batch all report on all loggers.
                using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
                {
                    List<Logger> loggers = new List<Logger>();
                    var batchDetails = context.BatchDetails.Where(g => g.description == Group).FirstOrDefault();
                    if (batchDetails != null && batchDetails.Loggers.Count > 0)
                    {
                        loggers.AddRange(batchDetails.Loggers);
                    }
                    else
                    {
                        loggers = context.Loggers.ToList();
                    }

                    deployments.Clear();
                    foreach (Logger l in loggers)
                    {
                        // Matches on the calendar day by comparing short date strings in the
                        // current culture, ignoring the time. A record at 14:05 matches a report
                        // time of 09:00 on the same day. Only the first match for each logger is
                        // taken, in the order the records come back.
                        DeploymentRecord dr = l.DeploymentRecords.Where(r => r.timestamp.ToShortDateString() == DeploymentReportDateTime.ToShortDateString()).FirstOrDefault();
                        if (dr != null)
                        {
                            deployments.Add(dr);
                        }
                    }

                    // A4 landscape with zero margins. The five columns share the widths 2:2:5:2:2,
                    // so the GPS column gets 5/13 of the table width.
                    Document pdfDoc = new Document(PageSize.A4.Rotate(), 0f, 0f, 0f, 0f);
                    PdfPTable pdfTable = new PdfPTable(5);
                    float[] widths = new float[] { 2f, 2f, 5f, 2f, 2f };
                    pdfTable.SetWidths(widths);
                    BaseColor grey = new BaseColor(160, 160, 160);
                    PdfPCell cell1 = new PdfPCell(new Phrase(Properties.Resources.sSerial));
                    cell1.BackgroundColor = grey;
                    pdfTable.AddCell(cell1);
                    cell1 = new PdfPCell(new Phrase(Properties.Resources.sTimeLabel));
                    cell1.BackgroundColor = grey;
                    pdfTable.AddCell(cell1);
                    cell1 = new PdfPCell(new Phrase(Properties.Resources.sGPS));
                    cell1.BackgroundColor = grey;
                    pdfTable.AddCell(cell1);
                    cell1 = new PdfPCell(new Phrase(Properties.Resources.sMapsBattery));
                    cell1.BackgroundColor = grey;
                    pdfTable.AddCell(cell1);
                    cell1 = new PdfPCell(new Phrase(Properties.Resources.sTemperature));
                    cell1.BackgroundColor = grey;
                    pdfTable.AddCell(cell1);

                    // Rows appear in timestamp order, not in logger order.
                    deployments = deployments.OrderBy(d => d.timestamp).ToList();

                    //Add rows for the file - Serial, Time, GPS - Lat and Long and then Battery and Temperature
                    for (int l = 0; l < deployments.Count; l++)
                    {
                        // A record without a linked logger gets an empty serial cell.
                        cell1 = new PdfPCell(new Phrase(deployments[l].Logger1?.SerialTitle ?? ""));
                        pdfTable.AddCell(cell1);

                        cell1 = new PdfPCell(new Phrase(deployments[l].timestamp.ToShortTimeString()));
                        pdfTable.AddCell(cell1);

                        cell1 = new PdfPCell(new Phrase(string.Format("{0} / {1}", deployments[l].latitude.ToString(), deployments[l].longitude.ToString())));
                        pdfTable.AddCell(cell1);

                        // Battery is shown as a percentage and temperature with a C suffix, using
                        // the values as stored.
                        cell1 = new PdfPCell(new Phrase(string.Format("{0}%", deployments[l].battery_remain.ToString())));
                        pdfTable.AddCell(cell1);

                        cell1 = new PdfPCell(new Phrase(string.Format("{0}C", deployments[l].temperature.ToString())));
                        pdfTable.AddCell(cell1);
                    }

                    //Write the PDF document to memory
                    byte[] bytes;
                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        // The document is opened only after the writer is attached, and it is
                        // closed before ToArray, since closing writes the remaining content into
                        // the stream; reading earlier would give an incomplete PDF.
                        using (PdfWriter writer = PdfWriter.GetInstance(pdfDoc, memoryStream))
                        {
                            pdfDoc.Open();
                            var headingFont = new Font(BaseFont.CreateFont("Times-Roman", "Cp1252", false), 20f, Font.BOLD);


                            string groupReport = Group;
                            // The placeholder selection is titled as all loggers, matching the
                            // all-loggers fallback above.
                            if (Group == Properties.Resources.sSelectText)
                            {
                                groupReport = Properties.Resources.sAllLoggers;
                            }
                            Paragraph titlePara = new Paragraph(Properties.Resources.sDeploymentReport + " - " + DeploymentReportDateTime.ToString("dd-MMM-yy") + "\r\n" + groupReport, headingFont);
                            titlePara.Alignment = Element.ALIGN_CENTER;
                            pdfDoc.Add(titlePara);

                            // Min and Max throw on an empty sequence, so the count and time-span
                            // line is written only when at least one record was found. An empty
                            // report keeps its title and header row.
                            if (deployments.Count != 0)
                            {
                                Paragraph deploymentStats = new Paragraph(string.Format("{0}: {1}   {2} - {3}",
                                    Properties.Resources.sNumberOfLoggers, deployments.Count(),
                                    deployments.Min(l => l.timestamp).ToString(), deployments.Max(l => l.timestamp).ToString()));
                                deploymentStats.Alignment = Element.ALIGN_CENTER;
                                pdfDoc.Add(deploymentStats);
                            }


                            // Fixed-height blank blocks space the title from the table (100) and
                            // pad below the table (30).
                            PdfDiv d = new PdfDiv();
                            d.Height = 100;
                            pdfDoc.Add(d);



                            pdfTable.HorizontalAlignment = Element.ALIGN_CENTER;
                            pdfDoc.Add(pdfTable);

                            var spaceBelowTable = new PdfDiv();
                            spaceBelowTable.Height = 30;
                            pdfDoc.Add(spaceBelowTable);

                            pdfDoc.Close();
                            bytes = memoryStream.ToArray();
                        }
                    }
                    return bytes;
                }
        }

        /// <summary>
        /// Writes the PDF bytes wherever the user chooses; cancelling the dialog discards them.
        /// </summary>
        private void SaveDeploymentReportPDF(byte[] bytes)
        {
                {

                    //Save report to user location
                    var folderPath = LocationSettings.GetPhocusPDFPath();
                    // The default folder is created if it is missing, so the dialog can open in
                    // it.
                    if (!System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.Directory.CreateDirectory(folderPath);
                    }
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "PDF Files (*.pdf)|*.pdf";
                    sfd.FilterIndex = 2;
                    sfd.RestoreDirectory = true;
                    sfd.InitialDirectory = folderPath;
                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string usrFilePath = sfd.FileName;
                        // WriteAllBytes replaces any existing file at the chosen path. The file is
                        // then opened with its default application, and a failure to open is only
                        // logged.
                        System.IO.File.WriteAllBytes(usrFilePath, bytes);

                        //Open file for user to see
                        try
                        {
                            System.Diagnostics.Process.Start(usrFilePath);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(TAG, ex);
                        }
                    }
                }
        }

        /// <summary>
        /// Uses the same logger and day selection as the PDF, but fills a local list in logger
        /// order with no sorting, and DeploymentReportCSV builds the bytes. Saving and opening the
        /// file then follow the same steps as SaveDeploymentReportPDF.
        /// </summary>
        public void GenerateDeploymentReportCSV()
        {
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                List<Logger> loggers = new List<Logger>();
                List<DeploymentRecord> deployments = new List<DeploymentRecord>();
                var batchDetails = context.BatchDetails.Where(g => g.description == Group).FirstOrDefault();
                if (batchDetails != null && batchDetails.Loggers.Count > 0)
                {
                    loggers.AddRange(batchDetails.Loggers);
                }
                else
                {
                    loggers = context.Loggers.ToList();
                }

                foreach (Logger l in loggers)
                {
                    DeploymentRecord dr = l.DeploymentRecords.Where(r => r.timestamp.ToShortDateString() == DeploymentReportDateTime.ToShortDateString()).FirstOrDefault();
                    if (dr != null)
                    {
                        deployments.Add(dr);
                    }
                }

                DeploymentReportCSV DepRepCSV = new DeploymentReportCSV(deployments);
                byte[] bytes = DepRepCSV.CreateBinaryCSV();

                var folderPath = LocationSettings.GetPhocusPDFPath();
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "csv Files (*.csv)|*.csv";
                sfd.FilterIndex = 2;
                sfd.RestoreDirectory = true;
                sfd.InitialDirectory = folderPath;
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string usrFilePath = sfd.FileName;
                    System.IO.File.WriteAllBytes(usrFilePath, bytes);

                    //Open file for user to see
                    try
                    {
                        System.Diagnostics.Process.Start(usrFilePath);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(TAG, ex);
                    }
                }
            }
        }
    }
}
