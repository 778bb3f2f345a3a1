/*
 * Builds the logger-selection screen. On construction it reads every logger from the database,
 * wraps each one in a LoggerViewModel, marks them all selected, and sets the date range from the
 * epoch start times across all loggers. One command navigates to a DataViewModel with only the
 * selected loggers and the chosen dates. Two others run AllSelected or AllUnSelected through the
 * small SelectAll command wrapper.
 */
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Valmebex.MicroPhocus.Application.ViewModels {
	class SelectionViewModel : WorkspaceViewModel {
		private SynchronizationContext m_context;

		private const string TAG = "Data selection ViewModel";

		private ObservableCollection<LoggerViewModel> m_LoggingFunctions;
		public ObservableCollection<LoggerViewModel> LoggingFunctions {
			get { return m_LoggingFunctions; }
			set { m_LoggingFunctions = value; OnPropertyChanged(() => LoggingFunctions); }
		}

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		private CommandViewModel m_ViewDataCommand;
		public CommandViewModel ViewDataCommand {
			get { return m_ViewDataCommand; }
			set { m_ViewDataCommand = value; OnPropertyChanged(() => ViewDataCommand); }
		}

		private CommandViewModel m_SelectAllCommand;
		public CommandViewModel SelectAllCommand {
			get { return m_SelectAllCommand; }
			set { m_SelectAllCommand = value; OnPropertyChanged(() => SelectAllCommand); }
		}

		private CommandViewModel m_UnSelectAllCommand;
		public CommandViewModel UnSelectAllCommand {
			get { return m_UnSelectAllCommand; }
			set { m_UnSelectAllCommand = value; OnPropertyChanged(() => UnSelectAllCommand); }
		}

		public string SelectionTitle {
			get {
				return m_SelectionTitle;
			}
			set {
				m_SelectionTitle = value;
				OnPropertyChanged("SelectionTitle");
			}
		}

		public string m_SelectionTitle = Properties.Resources.sCreateData;


		/// <summary>
		/// The collection must exist before LoadLoggers adds to it, and LoadLoggers must run before
		/// AllSelected, which only marks loggers already in the collection.
		/// </summary>
		public SelectionViewModel(SynchronizationContext context) {
			m_context = context;
			LoggingFunctions = new ObservableCollection<LoggerViewModel>();
			LoadLoggers();
			AllSelected();
			// The selection filter is built when the command runs, so it reflects the checkboxes
			// at that moment rather than at construction.
			ViewDataCommand = new CommandViewModel {
				DisplayName = Properties.Resources.sNext,
				Description = Properties.Resources.sViewDataTip,
				Command = new RelayCommand(p => Nav.Service.NavigateTo(new DataViewModel(m_context, LoggingFunctions.Where(l => l.IsSelected), StartDate, EndDate, true, true, true, true, ""), true)),
			};
			SelectAllCommand = new CommandViewModel {
				DisplayName = Properties.Resources.sSelectAll,
				Description = Properties.Resources.sSelectAlldesc,
				Command = new SelectAll(AllSelected),
			};

			UnSelectAllCommand = new CommandViewModel {
				DisplayName = Properties.Resources.sUnSelectAll,
				Description = Properties.Resources.sUnSelectAlldesc,
				Command = new SelectAll(AllUnSelected),
			};
		}

		/// <summary>
		/// For each logger, the minimum and maximum start times of its epochs are collected;
		/// StartDate becomes the smallest minimum and EndDate the largest maximum. Example: one
		/// logger with epochs starting on days 3 and 9 and another with one on day 5 give StartDate
		/// day 3 and EndDate day 9. With no epochs at all, both dates fall back to the current
		/// time.
		/// </summary>
		private void LoadLoggers() {

			using (MicroPhocusEntities context = DbAdapter.GetNewAdapter()) {
				List<DateTime> earliestStarts = new List<DateTime>();
				List<DateTime> latestStarts = new List<DateTime>();

				foreach (MicroPhocusDatabase.Logger l in context.Loggers) {
					LoggerViewModel lvm = new LoggerViewModel {
						Serial = l.serial,
					};
					LoggingFunctions.Add(lvm);

					var epoches = from e in context.Epoches
								  where (e.logger_serial == l.serial)
								  select e;
					// Min and Max throw on an empty sequence, so loggers without epochs add no
					// dates.
					if (epoches != null && epoches.Count() > 0) {
						earliestStarts.Add(epoches.Min(t => t.start_date_time));
						latestStarts.Add(epoches.Max(t => t.start_date_time));
					}
				}

				StartDate = earliestStarts.Count() > 0 ? earliestStarts.Min() : DateTime.Now;
				EndDate = earliestStarts.Count() > 0 ? latestStarts.Max() : DateTime.Now;
			}
		}

		public void AllSelected() {
			foreach (var item in LoggingFunctions) {
				item.IsSelected = true;
			}
		}

		public void AllUnSelected() {
			foreach (var item in LoggingFunctions) {
				item.IsSelected = false;
			}
		}


	}
	/// <summary>
	/// Wraps an Action as an ICommand that can always execute; CanExecuteChanged is never raised.
	/// </summary>
	public class SelectAll : ICommand {
		Action _SelectAll;
		public SelectAll(Action actM) {
			this._SelectAll = actM;
		}
		public bool CanExecute(object parameter) {
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter) {
			this._SelectAll();
		}
	}
}
