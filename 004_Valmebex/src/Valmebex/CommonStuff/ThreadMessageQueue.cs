/*
 * A queue shared between threads: producers Put messages under a lock on the inner queue and
 * signal an auto-reset event, and consumers Get or Peek under the same lock. When consumers find
 * nothing, they wait on the event, in 100 ms slices when blocking. Dispose1 marks the queue closed
 * and wakes one waiter. After that, Put drops input, and Get and Peek return the default value at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Valmebex.CommonStuff
{
    public class ThreadMessageQueue<T>
    {
        private Queue<T> m_Queue;
        private string m_Name;
        private bool m_bDisposed = false;
        /// <summary>
        /// Auto-reset, so each Set releases only one waiter; other blocked consumers recheck when
        /// their 100 ms wait ends.
        /// </summary>
        private AutoResetEvent m_AutoResetEvent = new AutoResetEvent(false);

        public ThreadMessageQueue()
        {
            m_Queue = new Queue<T>();
        }

        ~ThreadMessageQueue()
        {
            Dispose1();
        }

        public string Name
        {
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return GetType().Name + "{ " + m_Name + " }";
        }

        /// <summary>
        /// Messages already queued stay in place but can no longer be read through Get or Peek;
        /// Clear still works.
        /// </summary>
        public void Dispose1()
        {
            m_bDisposed = true;
            m_AutoResetEvent.Set();
        }

        public int Count
        {
            // Read without taking the lock, so the value may already be stale when another thread
            // is putting or getting.
            get { return m_Queue.Count;  }
        }

        /// <summary>
        /// Unlike the single-message Put, this adds every item in order, duplicates included, and
        /// signals once for the whole batch.
        /// </summary>
        public void Put(List<T> messages)
        {
            if (m_bDisposed)
                return;

            Monitor.Enter(m_Queue);
            foreach (T message in messages)
            {
                m_Queue.Enqueue(message);
            }

            Monitor.Exit(m_Queue);
            m_AutoResetEvent.Set();
        }

        /// <summary>
        /// A message equal to one already waiting is skipped; that path returns inside the try, so
        /// the event is not signalled.
        /// </summary>
        public void Put(T message)
        {
            if (m_bDisposed)
                return;

            Monitor.Enter(m_Queue);
            try
            {
                foreach (T t in m_Queue)
                {
                    if (t.Equals(message))
                    {
                        return;
                    }
                }

                m_Queue.Enqueue(message);
            }
            finally
            {
                Monitor.Exit(m_Queue);
            }
            m_AutoResetEvent.Set();
        }

        /// <summary>
        /// With bBlock false, one attempt is made and default(T) comes back if the queue is empty.
        /// With bBlock true, the loop repeats until a non-null message arrives or Dispose1 is
        /// called.
        /// </summary>
        public T Get(bool bBlock)
        {
            T message = default(T);
            bool received = false;

            if (m_bDisposed)
                return message;

            do
            {
                Monitor.Enter(m_Queue);
                if (m_Queue.Count > 0)
                {
                    message = m_Queue.Dequeue();
                    received = message != null;
                }

                Monitor.Exit(m_Queue);
                // A null message is treated as empty; a value type's message always counts.
                if (!received)
                {
                    // A zero-timeout wait still consumes a pending signal, so a non-blocking call
                    // on an empty queue can swallow a wake-up meant for another waiter.
                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            } while (bBlock && !received && !m_bDisposed);

            return message;
        }

        /// <summary>
        /// Waits like Get but leaves the message at the head, so a following Get returns the same
        /// item.
        /// </summary>
        public T Peek(bool bBlock)
        {
            T message = default(T);
            bool received = false;
            if (m_bDisposed)
                return message;

            do
            {
                Monitor.Enter(m_Queue);
                if (m_Queue.Count > 0)
                {
                    message = m_Queue.Peek();
                    received = message != null;
                }

                Monitor.Exit(m_Queue);
                if (!received)
                {
                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            } while (bBlock && !received && !m_bDisposed);

            return message;
        }

        public void Clear()
        {
            Monitor.Enter(m_Queue);
            m_Queue.Clear();
            Monitor.Exit(m_Queue);
        }

        /// <summary>
        /// Returns when the next Put or Dispose1 signals or the timeout passes, and it uses up that
        /// signal.
        /// </summary>
        public void WaitOne(TimeSpan timeout)
        {
            m_AutoResetEvent.WaitOne(timeout, false);
        }
    }
}
