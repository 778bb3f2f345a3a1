using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Valmebex.MVVM
{
    /// <summary>
    /// An ObservableCollection that raises its change events through a SynchronizationContext
    /// (the UI thread's), so view models may fill it from any thread. With a null context, or on
    /// the context's own thread, the events are raised directly.
    /// </summary>
    public class ContextCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext m_Context;

        public ContextCollection(SynchronizationContext context)
        {
            m_Context = context;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_Context == null || SynchronizationContext.Current == m_Context)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                m_Context.Send(s => base.OnCollectionChanged(e), null);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_Context == null || SynchronizationContext.Current == m_Context)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                m_Context.Send(s => base.OnPropertyChanged(e), null);
            }
        }
    }
}
