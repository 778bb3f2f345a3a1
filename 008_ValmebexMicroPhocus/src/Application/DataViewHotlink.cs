/*
 * Wraps a ReportDetail as a hotlink the user can close; setting DataView raises change
 * notification so bound views refresh. Closing queues a log message onto the thread pool instead
 * of running it on the caller's thread.
 */
using System.Threading;
using Valmebex.MVVM;
using Valmebex.Utilities;
using System.Text;
using Valmebex.MicroPhocus.MicroPhocusDatabase;

namespace Valmebex.MicroPhocus.Application
{
    public class DataViewHotlink : Hotlink
    {
        private const string TAG = "DataView Hotlink";
        private ReportDetail m_DataView;
        public ReportDetail DataView
        {
            get { return m_DataView; }
            set { m_DataView = value; OnPropertyChanged(() => DataView); }
        }
        public DataViewHotlink(ReportDetail view, SynchronizationContext context)
        {
            ClosableByUser = true;
            SetDisplayName(view);
            DataView = view;
            Command = new RelayCommand(p => { });
            // The lambda reads DataView when the pool thread runs it, so it logs whichever view is
            // assigned at that moment.
            CloseCommand = new RelayCommand(p => { ThreadPool.QueueUserWorkItem((s) => { Log.Message(TAG, "Deleting data view " + DataView.report_id.ToString()); }); });
        }
        private void SetDisplayName(ReportDetail view)
        {
            var sb = new StringBuilder();
            DisplayName = sb.ToString();
            this.Description = sb.ToString();
        }
    }
}
