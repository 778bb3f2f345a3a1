/*
 * Backs the groups page, where stored loggers are split between the selected BatchDetail group and
 * a source list of the rest. Every action opens its own short-lived database context, saves at
 * once and then reloads. LoadGroups refills the groups and sets SelectedGroup, whose setter calls
 * LoadLoggers to rebuild both logger lists. Entities held in Groups outlive their context, so the
 * group methods look the row up again by batch_id before changing it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM;
using Resources = Valmebex.MicroPhocus.Properties.Resources;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The groups page: groups are BatchDetail rows with their loggers. The source list holds the
    /// stored loggers not in the selected group, the group list the selected group's loggers; each
    /// change is saved at once.
    /// </summary>
    public class GroupViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// An entity from LoadGroups' disposed context; the commands use its batch_id to find the
        /// live row.
        /// </summary>
        private BatchDetail m_SelectedGroup;
        private string m_NewGroupName;

        #endregion Fields

        #region Properties

        public ObservableCollection<BatchDetail> Groups { get; } = new ObservableCollection<BatchDetail>();

        public ObservableCollection<LoggerViewModel> SourceLoggers { get; } = new ObservableCollection<LoggerViewModel>();

        public ObservableCollection<LoggerViewModel> GroupLoggers { get; } = new ObservableCollection<LoggerViewModel>();

        public BatchDetail SelectedGroup
        {
            get { return m_SelectedGroup; }
            // Every assignment, even of the same group, reloads both logger lists from the
            // database.
            set { m_SelectedGroup = value; OnPropertyChanged(() => SelectedGroup); LoadLoggers(); }
        }

        public string NewGroupName
        {
            get { return m_NewGroupName; }
            set { m_NewGroupName = value; OnPropertyChanged(() => NewGroupName); }
        }

        public CommandViewModel CreateGroupCommand { get; private set; }
        public CommandViewModel DeleteGroupCommand { get; private set; }
        public CommandViewModel AddToGroupCommand { get; private set; }
        public CommandViewModel RemoveFromGroupCommand { get; private set; }

        #endregion Properties

        #region Constructor

        public GroupViewModel(SynchronizationContext context)
        {
            DisplayName = Resources.sGroup;
            CreateGroupCommand = new CommandViewModel { DisplayName = Resources.sCreateNewBatch, Command = new RelayCommand(p => CreateGroup()) };
            DeleteGroupCommand = new CommandViewModel { DisplayName = Resources.sDeleteGroup, Command = new RelayCommand(p => DeleteGroup()) };
            AddToGroupCommand = new CommandViewModel { DisplayName = Resources.sAddToBatchLabel, Description = Resources.sAddToBatchDescription, Command = new RelayCommand(p => MoveSelected(SourceLoggers, true)) };
            RemoveFromGroupCommand = new CommandViewModel { DisplayName = Resources.sRemoveFromBatch, Description = Resources.sRemoveFromBatchDescription, Command = new RelayCommand(p => MoveSelected(GroupLoggers, false)) };
            // Selects the first stored group, or none when the table is empty.
            LoadGroups(null);
        }

        #endregion Constructor

        #region Methods

        private void LoadGroups(long? select)
        {
            Groups.Clear();
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                foreach (BatchDetail group in context.BatchDetails.OrderBy(b => b.batch_id).ToList())
                    Groups.Add(group);
            }
            // Picks the group whose id is select, else the first; null never matches, so
            // LoadGroups(null) picks the first, and with no groups SelectedGroup stays null.
            SelectedGroup = Groups.FirstOrDefault(g => g.batch_id == select) ?? Groups.FirstOrDefault();
        }

        /// <summary>
        /// Fills the two lists for the selected group (with no group, every logger is a source).
        /// </summary>
        private void LoadLoggers()
        {
            SourceLoggers.Clear();
            GroupLoggers.Clear();
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                // Include loads the group's loggers with it so the membership test below runs in
                // memory; a group removed meanwhile yields null and every logger becomes a source.
                BatchDetail group = SelectedGroup == null ? null : context.BatchDetails.Include("Loggers").FirstOrDefault(b => b.batch_id == SelectedGroup.batch_id);
                foreach (MicroPhocusDatabase.Logger logger in context.Loggers.OrderBy(l => l.serial).ToList())
                {
                    // Membership is by serial: a group holding serials 3 and 5 puts those two in
                    // GroupLoggers and all others in SourceLoggers.
                    bool inGroup = group != null && group.Loggers.Any(l => l.serial == logger.serial);
                    (inGroup ? GroupLoggers : SourceLoggers).Add(new LoggerViewModel { Serial = logger.serial, IsInGroup = inGroup });
                }
            }
        }

        /// <summary>
        /// Stores a new group named NewGroupName and selects it; a blank name makes none.
        /// </summary>
        private void CreateGroup()
        {
            // Blank or whitespace names create nothing; a stored name is trimmed.
            if (string.IsNullOrWhiteSpace(NewGroupName))
                return;
            BatchDetail group = new BatchDetail { description = NewGroupName.Trim() };
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                context.BatchDetails.Add(group);
                context.SaveChanges();
            }
            // Cleared through the property so the change is announced before the lists reload.
            NewGroupName = "";
            // Reselects the new group by the batch_id it holds after SaveChanges.
            LoadGroups(group.batch_id);
        }

        private void DeleteGroup()
        {
            if (SelectedGroup == null)
                return;
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                BatchDetail group = context.BatchDetails.Include("Loggers").FirstOrDefault(b => b.batch_id == SelectedGroup.batch_id);
                if (group != null)
                {
                    // Clearing the links first removes only the memberships; the loggers stay
                    // stored and return to the source list.
                    group.Loggers.Clear();
                    context.BatchDetails.Remove(group);
                    context.SaveChanges();
                }
            }
            // Selection falls back to the first remaining group.
            LoadGroups(null);
        }

        /// <summary>
        /// Adds the selected source loggers to the selected group, or removes the selected group
        /// loggers from it.
        /// </summary>
        private void MoveSelected(ObservableCollection<LoggerViewModel> from, bool add)
        {
            if (SelectedGroup == null)
                return;
            // Serials of the selected rows in the given list; with none selected the loop below
            // changes nothing.
            var serials = from.Where(l => l.IsSelected).Select(l => l.Serial).ToList();
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                // Reloads the group with its loggers in this context so Add and Remove change its
                // stored links.
                BatchDetail group = context.BatchDetails.Include("Loggers").First(b => b.batch_id == SelectedGroup.batch_id);
                foreach (MicroPhocusDatabase.Logger logger in context.Loggers.Where(l => serials.Contains(l.serial)).ToList())
                {
                    if (add)
                        group.Loggers.Add(logger);
                    else
                        group.Loggers.Remove(logger);
                }
                context.SaveChanges();
            }
            // Rebuilds both lists so moved loggers appear on the other side.
            LoadLoggers();
        }

        #endregion Methods
    }
}
