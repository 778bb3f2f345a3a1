using System.Linq;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MVVM.Messaging;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    /// <summary>
    /// The shell's report links and its answer to GetSelectedGroup.
    /// </summary>
    public partial class ShellViewModel
    {
        /// <summary>
        /// One link per saved report.
        /// </summary>
        private void LoadHotlinks()
        {
            using (MicroPhocusEntities context = DbAdapter.GetNewAdapter())
            {
                foreach (ReportDetail report in context.ReportDetails.ToList())
                {
                    Hotlinks.Add(new DataViewHotlink(report, m_context));
                }
            }
        }

        /// <summary>
        /// Fills in the posted group's batch_id: the group chosen last, -1 for none.
        /// </summary>
        [MediatorMessageSink(MessageKeys.GetSelectedGroup)]
        public void GetSelectedGroup(BatchDetail group)
        {
            group.batch_id = m_SelectedGroupId;
        }
    }
}
