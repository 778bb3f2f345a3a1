/*
 * Backs the remote page: it keeps the login credentials, the date range, the selected batch group
 * and the DMA choice, and runs uploads and downloads of logger data through a RemoteRoutine. The
 * constructor reads the stored credentials, builds the three commands, sets a same-day range,
 * fills the group and local-logger lists from the database, and starts the DMA lookup. Upload and
 * Download run on a background Task. Each one stores the credentials, posts a toast and
 * CannotUpdateDataPath, and collects the routine's messages into RemoteMessage. Each ends by
 * posting CanUpdateDataPath. After a successful upload with DeleteData set, the uploaded loggers'
 * epochs are removed from the local database and LocalLoggers is reloaded.
 */
using GeneralSettings;
using MicroPhocus;
using MicroPhocus.Foundation;
using Valmebex.Data;
using Valmebex.Hardware;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Domains;
using Valmebex.MicroPhocus.Foundation;
using Valmebex.MicroPhocus.Foundation.TransferModels;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Properties;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Valmebex.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
	public class RemoteViewModel : WorkspaceViewModel
	{
		#region Private Variables

		private const string TAG = "Remote ViewModel";
		/// <summary>
		/// Kept only so it can be handed to the ProgramRemoteViewModel that Program opens; the
		/// constructor also gives it to both logger collections.
		/// </summary>
		private SynchronizationContext m_context;
		private string m_Username;
		private string m_Password;
		private bool m_NoCredentials;
		private CommandViewModel m_ProgramCommand;
		private CommandViewModel m_UploadCommand;
		private CommandViewModel m_DownloadCommand;
		private DateTime m_StartRangeDate;
		private DateTime m_EndRangeDate;
		private String m_SelectedGroup;
		/// <summary>
		/// Starts as an empty list so that GetDmaNames can concatenate onto it before any filter
		/// has been applied.
		/// </summary>
		private List<string> m_Filter = new List<string>();
		private String m_FilterString;
		private string m_SelectedDMA;
		private ContextCollection<LoggerViewModel> m_SelectedGroupLoggers;
		private bool m_HasCredentials;
		private string m_RemoteMessage;
		private bool m_ShowRemoteMessage;
		private bool m_DeleteData;
		private ContextCollection<LoggerViewModel> m_LocalLoggers;
		private string m_DMA;
		private bool m_HasDMA;

		#endregion Private Variables

		#region Public Variables

		/// <summary>
		/// HasCredentials follows a null check only, so an empty string counts as present here; the
		/// constructor rechecks for empty values itself.
		/// </summary>
		public string Username
		{
			get
			{
				return this.m_Username;
			}
			set
			{
				this.m_Username = value;

				if (value != null && Password != null)
					HasCredentials = true;
				else
					HasCredentials = false;

				OnPropertyChanged(() => Username);
			}
		}

		public string Password
		{
			get
			{
				return this.m_Password;
			}
			set
			{
				this.m_Password = value;

				if (value != null && Username != null)
					HasCredentials = true;
				else
					HasCredentials = false;

				OnPropertyChanged(() => Password);
			}
		}

		public bool NoCredentials
		{
			get
			{
				return this.m_NoCredentials;
			}

			set
			{
				this.m_NoCredentials = value;
				OnPropertyChanged(() => NoCredentials);
			}
		}

		public CommandViewModel ProgramCommand
		{
			get
			{
				return this.m_ProgramCommand;
			}

			set
			{
				this.m_ProgramCommand = value;
				OnPropertyChanged(() => ProgramCommand);
			}
		}

		public CommandViewModel UploadCommand
		{
			get
			{
				return this.m_UploadCommand;
			}

			set
			{
				this.m_UploadCommand = value;
				OnPropertyChanged(() => UploadCommand);
			}
		}

		public CommandViewModel DownloadCommand
		{
			get
			{
				return this.m_DownloadCommand;
			}

			set
			{
				this.m_DownloadCommand = value;
				OnPropertyChanged(() => DownloadCommand);
			}
		}

		/// <summary>
		/// Each set calls CheckRanges, which can rewrite this value when it falls after
		/// EndRangeDate, so a read straight after a set may return a different time.
		/// </summary>
		public DateTime StartRangeDate
		{
			get
			{
				return this.m_StartRangeDate;
			}

			set
			{
				this.m_StartRangeDate = value;
				CheckRanges();
				OnPropertyChanged(() => StartRangeDate);
			}
		}

		public DateTime EndRangeDate
		{
			get
			{
				return this.m_EndRangeDate;
			}

			set
			{
				this.m_EndRangeDate = value;
				CheckRanges();
				OnPropertyChanged(() => EndRangeDate);
			}
		}

		/// <summary>
		/// Setting a group clears SelectedGroupLoggers and refills it from that batch's loggers.
		/// When no batch matches, such as the "select" placeholder, the list is left empty.
		/// </summary>
		public String SelectedGroup
		{
			get
			{
				return this.m_SelectedGroup;
			}

			set
			{
				m_SelectedGroup = value;
				using (var db = DbAdapter.GetNewAdapter())
				{
					if (SelectedGroupLoggers != null)
						SelectedGroupLoggers.Clear();
					// Matches on description; if two batches share a description, only the first
					// one found supplies loggers.
					var tmp = db.BatchDetails.FirstOrDefault(p => p.description == value);
					if (tmp != null)
					{
						foreach (var val in tmp.Loggers)
						{
							SelectedGroupLoggers.Add(new LoggerViewModel { Serial = val.serial });
						}
					}
				}

				OnPropertyChanged(() => SelectedGroup);
				OnPropertyChanged(() => SelectedGroupLoggers);
			}
		}

		public List<string> GroupNames { get; set; }
		public List<string> DMANames { get; set; }
		/// <summary>
		/// Replaced as a whole list instead of being changed in place, so the change notification
		/// reaches the view.
		/// </summary>
		public List<string> DMAFilter { get { return m_Filter; } set { m_Filter = value; OnPropertyChanged(() => DMAFilter); } }

		public string DMAFilterString
		{
			get { return m_FilterString; }
			set
			{
				m_FilterString = value;
				FilterDma(m_FilterString);
				OnPropertyChanged(() => DMAFilterString);
			}
		}

		/// <summary>
		/// The display text has the form "dma | description | postcode | jobsite", and DMAName
		/// takes the trimmed text before the first '|'. For example "A12 | North | X1 | Site" gives
		/// "A12".
		/// </summary>
		public string SelectedDMA
		{
			get
			{
				return m_SelectedDMA;
			}
			set
			{
				try
				{
					m_SelectedDMA = value;
					DMAName = value.Split('|')[0].Trim();
					OnPropertyChanged(() => SelectedDMA);
				}
				catch
				{
					// Reached when Split throws, for example on a null value; the selection is
					// still stored, but DMAName keeps its previous value.
					m_SelectedDMA = value;
					OnPropertyChanged(() => SelectedDMA);
				}
			}
		}

		public ContextCollection<LoggerViewModel> SelectedGroupLoggers
		{
			get
			{
				return this.m_SelectedGroupLoggers;
			}
			set
			{
				this.m_SelectedGroupLoggers = value;
				OnPropertyChanged(() => SelectedGroupLoggers);
			}
		}

		public bool HasCredentials
		{
			get
			{
				return m_HasCredentials;
			}
			set
			{
				m_HasCredentials = value;
				OnPropertyChanged(() => HasCredentials);
			}
		}

		public string RemoteMessage
		{
			get
			{
				return this.m_RemoteMessage;
			}
			set
			{
				this.m_RemoteMessage = value;
				OnPropertyChanged(() => RemoteMessage);
			}
		}

		public bool ShowRemoteMessage
		{
			get
			{
				return this.m_ShowRemoteMessage;
			}
			set
			{
				this.m_ShowRemoteMessage = value;
				OnPropertyChanged(() => ShowRemoteMessage);
			}
		}

		public bool DeleteData
		{
			get
			{
				return this.m_DeleteData;
			}
			set
			{
				this.m_DeleteData = value;
				OnPropertyChanged(() => DeleteData);
			}
		}

		public ContextCollection<LoggerViewModel> LocalLoggers
		{
			get
			{
				return this.m_LocalLoggers;
			}
			set
			{
				this.m_LocalLoggers = value;
				OnPropertyChanged(() => LocalLoggers);
			}
		}

		public string DMAName
		{
			get
			{
				return this.m_DMA;
			}
			set
			{
				this.m_DMA = value;
				OnPropertyChanged(() => DMAName);
			}
		}

		public bool HasDMA
		{
			get { return m_HasDMA; }
			set
			{
				m_HasDMA = value;
				OnPropertyChanged(() => HasDMA);
			}
		}

		public String UpPath { get; set; }

		public String DownPath { get; set; }

		#endregion Public Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the RemoteViewModel class.
		/// </summary>
		public RemoteViewModel(SynchronizationContext context)
		{
			// Held true while the settings, the database lists and the DMA request are started,
			// and cleared at the end of the constructor.
			IsBusy = true;
			CopyCloudIconImages();
			m_context = context;
			using (DbAdapter.GetNewAdapter())
			{
				var username = Settings.Default.RemoteUsername;
				var password = Settings.Default.RemotePassword;
				// Null or empty stored values are normalised to "", so later checks can compare
				// against "" alone.
				if (username != null && username != string.Empty)
					this.Username = username;
				else
					this.Username = "";
				if (password != null && password != string.Empty)
					this.Password = password;
				else
					this.Password = "";
				// Needed because the setters above would mark "" as valid credentials.
				// NoCredentials is only ever set to true here and never reset in this class.
				if (Username != "" && Password != "")
					HasCredentials = true;
				else
				{
					NoCredentials = true;
					HasCredentials = false;
				}
			}
			DMAName = "";
			ProgramCommand = new CommandViewModel()
			{
				DisplayName = Resources.sProgramTitle,
				Command = new RelayCommand(p => Program()),
			};

			UploadCommand = new CommandViewModel()
			{
				DisplayName = Resources.sUpload,
				Command = new RelayCommand(p => Upload()),
			};

			DownloadCommand = new CommandViewModel()
			{
				DisplayName = Resources.sDownload,
				Command = new RelayCommand(p => Download()),
			};

			// The start is set first while EndRangeDate is still default (year 1), so CheckRanges
			// skips the comparison. The end becomes 23:59 of the same day.
			StartRangeDate = DateTime.Now.Date;
			EndRangeDate = DateTime.Now.Date.AddHours(23).AddMinutes(59);

			// Both collections must exist before AddGroups and GetDatabaseLoggers run, because the
			// SelectedGroup setter and GetDatabaseLoggers add items to them.
			SelectedGroupLoggers = new ContextCollection<LoggerViewModel>(context);
			LocalLoggers = new ContextCollection<LoggerViewModel>(context);
			if (IsRestricted)
			{
				GetDatabaseLoggers();
			}
			AddGroups();

			// The async method runs synchronously until its first await, so IsBusy can be cleared
			// before the DMA names arrive.
			GetDmaNames();

			IsBusy = false;
        }

        /// <summary>
        /// Leaves the commands, collections and context unset; members that use them depend on the
        /// other constructor.
        /// </summary>
        public RemoteViewModel()
        {
        }

        /// <summary>
        /// Writes the two cloud icons from embedded resources to the resources folder as PNG files,
        /// creating the folder if needed. It exposes their paths as UpPath and DownPath. Existing
        /// files are not overwritten.
        /// </summary>
        private void CopyCloudIconImages()
        {
            string appFolder = LocationSettings.GetPhocusResourcesPath();
            if (!Directory.Exists(appFolder))
            {
                Directory.CreateDirectory(appFolder);
            }
            Bitmap cloudIconUp = Images.cloud_icon_up;
            string path = appFolder + @"/";

            if (!File.Exists(path + "cloud_icon_up.png"))
            {
                cloudIconUp.Save(path + "cloud_icon_up.png", ImageFormat.Png);
            }
            UpPath = path + "cloud_icon_up.png";

            Bitmap cloudIconDown = Images.cloud_icon_down;
            path = appFolder + @"/";
            if (!File.Exists(path + "cloud_icon_down.png"))
            {
                cloudIconDown.Save(path + "cloud_icon_down.png", ImageFormat.Png);
            }
            DownPath = path + "cloud_icon_down.png";
        }

		#endregion Constructor

		#region Private Functions

		private void Program()
		{
			StoreCredentials();
			// Passes a snapshot list of the selected group's loggers, so later changes to the
			// group do not affect the opened page.
			Nav.Service.NavigateTo(new ProgramRemoteViewModel(m_context, null, SelectedGroupLoggers.ToList()), true);
		}

		/// <summary>
		/// Remote programming and the DMA-name lookup log in with the stored credentials, so the
		/// ones the page uses are stored.
		/// </summary>
		private void StoreCredentials()
		{
			Settings.Default.RemoteUsername = Username;
			Settings.Default.RemotePassword = Password;
			Settings.Default.Save();
		}

		private void Upload()
		{
			StoreCredentials();
			ShowRemoteMessage = false;
			// The work runs on a thread-pool task, so the method returns at once. Results reach
			// the view only through RemoteMessage and ShowRemoteMessage.
			new Task(() =>
			{
				var toast = new Toast() { DisplayName = "Uploading" };
				Mediator.PostMessage(MessageKeys.ShowToast, toast);
				Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);
				IPhocusRoutine phocusRoutine = new RemoteRoutine();
				List<int> loggers = new List<int>();

				// Restricted mode uploads every logger in the local database (LocalLoggers); otherwise only
				// the serials of the selected group are sent.
				if (IsRestricted)
				{
					foreach (var logger in LocalLoggers)
					{
						loggers.Add((int)logger.Serial);
					}
				}
				else
				{
					foreach (var logger in SelectedGroupLoggers)
					{
						loggers.Add((int)logger.Serial);
					}
				}

				RoutineResult resultMessages = new RoutineResult();

				var resultString = "";
				// The upload label is the DMA name followed by a space and the current date as
				// day, abbreviated month and two-digit year. It stays empty when no DMA is chosen.
				if (DMAName.Trim() != "")
				{
					resultString = DMAName + DateTime.Now.ToString(" dd MMM yy");
				}


				var result = phocusRoutine.UploadLoggers(Username, Password, loggers, ref resultMessages, resultString, StartRangeDate, EndRangeDate);
				RemoteMessage = "";
				// Each routine message becomes a "key - value" line, and earlier messages are
				// discarded by the reset above.
				if (resultMessages.HasMessages)
				{
					foreach (var message in resultMessages.Messages)
					{
						RemoteMessage += message.Key + " - " + message.Value + "\r\n";
					}
				}
				ShowRemoteMessage = true;
				// Local data is deleted only when the user asked for it and the routine reported
				// success.
				if (DeleteData & result)
				{
					using (var ctx = DbAdapter.GetNewAdapter())
					{
						List<LoggerViewModel> tmpLoggers = new List<LoggerViewModel>();
						if (IsRestricted)
						{
							tmpLoggers = LocalLoggers.ToList();
						}
						else
						{
							tmpLoggers = SelectedGroupLoggers.ToList();
						}
						foreach (var logg in tmpLoggers)
						{
							// Loads the logger together with its epochs and their histograms, then
							// removes each epoch through the context so that the single
							// SaveChanges below commits them all.
							foreach (var epoch in ctx.Loggers.Include(Logger => Logger.Epoches)
								.Include(x => x.Epoches.Select(p => p.Histograms)).FirstOrDefault(l => l.serial == logg.Serial).Epoches.ToList())
							{
								var tmpEp = ctx.Epoches.FirstOrDefault(l => l.id == epoch.id);
								ctx.Epoches.Remove(tmpEp);
							}
						}
						// A failed save is reported with a toast and logged. The logger list is
						// still reloaded afterwards.
						try
						{
							ctx.SaveChanges();
						}
						catch (Exception e)
						{
							var toast1 = new Toast() { DisplayName = "Failed to update database" };
							Mediator.PostMessage(MessageKeys.ShowToast, toast1);
							Log.Error(TAG, e);
						}
					}
					// In restricted mode LocalLoggers is cleared before reloading, because
					// GetDatabaseLoggers appends to LocalLoggers rather than replacing it.
					if (IsRestricted)
					{
						LocalLoggers.Clear();
					}
					// Reloads LocalLoggers and then clears the device comms, whether or not the
					// save succeeded.
					GetDatabaseLoggers();
					Device.ClearComms();
				}
				// Paired with the CannotUpdateDataPath posted at the start of the task.
				Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
			}).Start();
		}

		private void Download()
		{
			StoreCredentials();
			ShowRemoteMessage = false;
			new Task(() =>
			{
				var toast = new Toast() { DisplayName = "Downloading" };
				Mediator.PostMessage(MessageKeys.ShowToast, toast);
				Mediator.PostMessage(MessageKeys.CannotUpdateDataPath);
				IPhocusRoutine phocusRoutine = new RemoteRoutine();
				List<int> loggers = new List<int>();

				// Downloads always use the selected group's loggers, including in restricted mode.
				foreach (var logg in SelectedGroupLoggers)
				{
					loggers.Add((int)logg.Serial);
				}
				RoutineResult resultMessages = new RoutineResult();
				var result = phocusRoutine.DownloadLoggers(Username, Password, loggers, StartRangeDate, EndRangeDate, ref resultMessages);
				RemoteMessage = "";
				if (resultMessages.HasMessages)
				{
					foreach (var message in resultMessages.Messages)
					{
						RemoteMessage += message.Key + " - " + message.Value + "\r\n";
					}
				}
				ShowRemoteMessage = true;
				Mediator.PostMessage(MessageKeys.CanUpdateDataPath);
			}).Start();
		}

		/// <summary>
		/// Applies only when both dates are after the year 2000, which skips the default DateTime
		/// values seen during construction. A start later than the end is moved to one hour before
		/// the end. For example, end 10:00 and start 12:00 give start 09:00.
		/// </summary>
		private void CheckRanges()
		{
			if (StartRangeDate.Year > 2000)
			{
				if (EndRangeDate.Year > 2000)
				{
					if (StartRangeDate > EndRangeDate)
					{
						// Assigning through the property calls CheckRanges again. The new start is
						// now earlier than the end, so the recursion stops after one step.
						StartRangeDate = EndRangeDate.AddHours(-1);
					}
				}
			}
		}

		/// <summary>
		/// Builds the group list as the localized "select" entry followed by the batch descriptions
		/// in alphabetical order. It then selects the first entry, which refills
		/// SelectedGroupLoggers.
		/// </summary>
		public void AddGroups()
		{
			GroupNames = new List<string>();

			GroupNames.Add(Resources.sSelectText);
			using (var db = DbAdapter.GetNewAdapter())
			{
				foreach (var val in db.BatchDetails.OrderBy(l => l.description))
				{
					GroupNames.Add(val.description);
				}
			}

			SelectedGroup = GroupNames.First();
		}

		/// <summary>
		/// LocalLoggers is rebuilt only when the distinct local serial count changes; a change of serials
		/// that keeps the same count leaves LocalLoggers unchanged.
		/// </summary>
		private void RefreshLoggers()
		{
			var tmp = new List<LoggerViewModel>();
			using (var ctx = DbAdapter.GetNewAdapter())
			{
				foreach (var val in ctx.Loggers)
				{
					if (!tmp.Any(l => l.Serial == val.serial))
					{
						tmp.Add(new LoggerViewModel { Serial = val.serial });
					}
				}
				if (LocalLoggers.Count() != tmp.Count())
				{
					LocalLoggers.Clear();
					GetDatabaseLoggers();
				}
			}
		}

		/// <summary>
		/// Builds a list of distinct serials in ascending order and appends it to LocalLoggers; callers
		/// clear LocalLoggers first when they want a full replacement.
		/// </summary>
		private void GetDatabaseLoggers()
		{

			var tmp = new List<LoggerViewModel>();
			using (var ctx = DbAdapter.GetNewAdapter())
			{
				foreach (var val in ctx.Loggers)
				{
					if (!tmp.Any(l => l.Serial == val.serial))
					{
						tmp.Add(new LoggerViewModel { Serial = val.serial });
					}
				}
				// Sorted by serial so LocalLoggers appears in ascending order.
				tmp = tmp.OrderBy(i => i.Serial).ToList();
				LocalLoggers.AddRange(tmp);
			}

		}

		/// <summary>
		/// Runs on each FinishProcess message; the success flag is ignored and only the
		/// local-logger count check is performed.
		/// </summary>
		[MediatorMessageSink(MessageKeys.FinishProcess)]
		public void UpdateLoggerList(bool success)
		{
			RefreshLoggers();
		}

		/// <summary>
		/// Asks the service for the DMAs of the configured name. When the DMA setting is empty,
		/// nothing is requested and DMANames stays empty.
		/// </summary>
		public async void GetDmaNames()
		{
			DMANames = new List<string>();
			HasDMA = false;
			try
			{
				if (!string.IsNullOrEmpty(Settings.Default.DMA))
				{
					DMAModel dmas = await ServiceHelper.GetDmaNames(Settings.Default.DMA);
					if (dmas != null)
					{
						// Items are used only when the response is for the same DMA name that was
						// requested.
						if (dmas.name == Settings.Default.DMA)
						{
							if (dmas.items != null)
							{
								foreach (DMAItems dma in dmas.items)
								{
									// HasDMA becomes true as soon as any item is listed. The
									// format matches the split done in SelectedDMA.
									DMANames.Add(String.Format("{0} | {1} | {2} | {3}", dma.dma, dma.description, dma.postcode, dma.jobsite));
									HasDMA = true;
								}

							}
						}
					}
					// Gives the picker a placeholder entry, so SelectedDMA can always take the
					// first name.
					if (!DMANames.Any())
					{
						DMANames.Add("No DMAs - Check Settings");
					}
					SelectedDMA = DMANames.First();
				}
			}
			catch (Exception e)
			{
				// Any failure in the lookup is logged, and the placeholder entry is shown in its
				// place.
				Log.Error("DMA", e);
				DMANames.Add("No DMAs - Check Settings");
				SelectedDMA = DMANames.First();
			}
			// The filter list gets the names after those it holds, so calling this again adds
			// duplicate entries. A new list is set, so the view sees them.
			DMAFilter = DMAFilter.Concat(DMANames).ToList();
		}

		/// <summary>
		/// Keeps the DMA names that contain the text, using a case-sensitive match. An empty string
		/// keeps every name.
		/// </summary>
		public void FilterDma(string dma)
		{
			var tmp = new List<String>();
			foreach (var item in DMANames)
			{
				if (item.Contains(dma))
				{
					tmp.Add(item);
				}
			}
			DMAFilter = tmp;
		}

		#endregion Private Functions
	}
}
