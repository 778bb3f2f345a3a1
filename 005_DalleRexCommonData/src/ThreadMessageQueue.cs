using System.Collections.Generic;
using System.Threading;

namespace DalleRex.CommonData
{
    /// <summary> MessageQueue class that implements functionality of a Message Queue </summary>
    public class ThreadMessageQueue<T>
    {
        /// <summary> The message queue itself that will the messages </summary>
        private Queue<T> m_Queue;
        /// <summary>
        /// Used only by ToString, which shows an empty name until Name is set.
        /// </summary>
        private string   m_Name;

        /// <summary>
        /// Once set, this is never cleared: Put ignores new messages and Get and Peek return
        /// default(T) at once.
        /// </summary>
        private bool m_bDisposed = false;

        /// <summary> Signal the waiting thread, we've got a message </summary>
        private AutoResetEvent m_AutoResetEvent = new AutoResetEvent(false);

        /// <summary> Constructor of the ThreadMessageQueue </summary>
        ///
        public ThreadMessageQueue()
        {
            // Every access to this queue is guarded by Monitor on the queue object itself; any new
            // member that touches it must lock the same object.
            m_Queue = new Queue<T>();
        }

        /// <summary> Finalize of the ThreadMessageQueue </summary>
        ///
        ~ThreadMessageQueue()
        {
            // The finalizer only sets the flag and signals the event; the AutoResetEvent handle is
            // not disposed here.
            Dispose1();
        }

        /// <summary> Name of queue </summary>
        public string Name
        {
            set { m_Name = value; }
        }

        /// <summary> Returns a string representation of the queue </summary>
        /// <returns>A string detailing the name and type of this queue</returns>
        public override string ToString()
        {
            return GetType().Name + "{ " + m_Name + " }";
        }

        /// <summary> Dispose </summary>
        public void Dispose1()
        {
            // The event is set as well so that a thread blocked in Get or Peek wakes up and sees
            // the disposed flag within one wait.
            m_bDisposed = true;
            m_AutoResetEvent.Set();	// the main thread could be waiting...
        }

        /// <summary> Number of messages currently in the queue </summary>
        ///
        public int Count
        {
            get
            {
                // Read without taking the lock, so the count may already be stale by the time the
                // caller uses it.
                return m_Queue.Count;
            }
        }

        /// <summary> Client thread puts a message in the thread's queue </summary>
        ///
        /// <param name="message"> The message to be put into the queue </param>
        public void Put(T message)
        {
            // A message put after disposal is dropped silently.
            if (m_bDisposed)
            {
                return;
            }
            // Monitor.Enter is not paired with a try/finally, so if Equals throws, the lock is
            // never released and every later caller deadlocks.
            Monitor.Enter(m_Queue);

            // If the message already exists in the queue exit as it
            // doesn't need to be defined twice.
            foreach (T elem in m_Queue)
            {
                // Duplicates are found with Equals, so an equal message already queued makes this
                // call a no-op. The check scans the whole queue, costing O(n) per put, and a null
                // message already queued compares as equal only to another null.
                if (EqualityComparer<T>.Default.Equals(elem, message))
                {
                    Monitor.Exit(m_Queue);
                    return;
                }
            }

            m_Queue.Enqueue(message);           // Add the message to the queue.
            Monitor.Exit(m_Queue);

            // The event is signalled outside the lock; a waiting reader wakes and re-checks the
            // queue under the lock.
            m_AutoResetEvent.Set();
        }

        /// <summary> Client thread requests for a message. If there is a message in the queue
        /// it will immediatly be returned. When the queue is empty, the client can
        /// either wait for a message or directly cancel the request and return null. </summary>
        ///
        /// <param name="bBlock"> If set to true when the queue is empty the client thread will wait until it receives a message
        /// When set to false the client directly returns null if there are no messages </param>
        ///
        /// <returns> a message or null if bBlock is false and no messages available </returns>
        public T Get(bool bBlock)
        {
            // Whether a message was taken: a value type's default(T) is never null, so the result
            // alone cannot tell an empty queue.
            T result = default(T);
            bool received = false;
            // Check if the queue still exists
            if (m_bDisposed)
            {
                return result;
            }

            // Each wait lasts at most 100 ms, so a blocking reader re-checks the queue and the
            // disposed flag at least that often even if a signal is missed.
            do
            {
                Monitor.Enter(m_Queue);

                // Check if there are any messages in the queue
                if (m_Queue.Count > 0)
                {
                    // There is a message in the queue, return this to the client
                    result = m_Queue.Dequeue();
                    received = result != null;
                }

                // A queued null message is taken out but looks the same as an empty queue, so a
                // blocking reader keeps waiting.
                Monitor.Exit(m_Queue);

                // If nothing was received that means that there were no messages in the queue
                if (!received)
                {
                    // The client wants to wait for the queue to receive a message
                    // Otherwise it will return immediatly.

                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            }
            while (bBlock && !received && !m_bDisposed);

            // After disposal a blocking call ends with default(T), even if messages are still
            // queued.
            return result;
        }

        /// <summary> Client thread requests for a message. If there is a message in the queue
        /// it will immediatly be returned. When the queue is empty, the client can
        /// either wait for a message or directly cancel the request and return null. </summary>
        ///
        /// <param name="bBlock"> If set to true when the queue is empty the client thread will wait until it receives a message
        /// When set to false the client directly returns null if there are no messages </param>
        ///
        /// <returns> a message or null if bBlock is false and no messages available </returns>
        public T Peek(bool bBlock)
        {
            // Peek does not remove the message, so a blocking Peek returns at once while anything
            // is queued.
            T result = default(T);
            bool received = false;

            // Check if the queue still exists
            if (m_bDisposed)
            {
                return result;
            }

            do
            {
                Monitor.Enter(m_Queue);

                // Check if there are any messages in the queue
                if (m_Queue.Count > 0)
                {
                    // There is a message in the queue, return this to the client
                    result = m_Queue.Peek();
                    received = result != null;
                }

                // The AutoResetEvent is shared with Get, so a wait here can consume the signal a
                // Get caller was waiting for; the 100 ms poll bounds that delay.
                Monitor.Exit(m_Queue);

                // If nothing was received that means that there were no messages in the queue
                if (!received)
                {
                    // The client wants to wait for the queue to receive a message
                    // Otherwise it will return immediatly.

                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            }
            while (bBlock && !received && !m_bDisposed);

            return result;
        }
    }
}
