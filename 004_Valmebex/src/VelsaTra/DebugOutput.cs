using System;
using System.Collections.Generic;
using System.Threading;

namespace VelsaTra
{
    public static class DebugOutput
    {
        private static bool IsDebug()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        static object registrationLock = new object();
        static object queueLock = new object();

        static Dictionary<object, List<DebugHandlerInfo>> m_Delegates = new Dictionary<object, List<DebugHandlerInfo>>();

        static Queue<DebugOutputArgs> m_MessagesQueue = new Queue<DebugOutputArgs>();
        static bool m_IsQueueThreadRunning = false;

        public static void RegisterHandler(object key, DebugOutputDelegate handler)
        {
            lock (registrationLock)
            {
                if (!m_Delegates.ContainsKey(key))
                {
                    m_Delegates.Add(key, new List<DebugHandlerInfo>());
                }
                m_Delegates[key].Add(new DebugHandlerInfo(key, SynchronizationContext.Current ?? new SynchronizationContext(), handler));
            }
        }

        public static void DeregisterHandler(object key, DebugOutputDelegate handler)
        {
            lock (registrationLock)
            {
                if (m_Delegates.ContainsKey(key))
                {
                    for( int i=0;i <m_Delegates[key].Count ; i++)
                    {
                        if (m_Delegates[key][i].Handler.Equals(handler))
                        {
                            m_Delegates[key].RemoveAt(i);
                            i--;
                        }
                    }

                    if (m_Delegates[key].Count == 0)
                        m_Delegates.Remove(key);
                }
            }
        }

        public static void PostMessage(string message, params object[] keys)
        {
            DateTime timestamp = DateTime.Now; // Better than using the lock system to do this as it calculates the DateTime when the message is published not placed on a queue. Less code as well.
            if (keys != null && keys.Length > 0)
            {
                lock (queueLock)
                {
                    m_MessagesQueue.Enqueue(new DebugOutputArgs(message, timestamp, keys));
                }

                if (!m_IsQueueThreadRunning)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(QueueNotificationThread));
                }
            }
        }

        private static void QueueNotificationThread(object state)
        {
            m_IsQueueThreadRunning = true;
            DebugOutputArgs args = null;
            while (m_MessagesQueue.Count > 0)
            {
                lock (queueLock)
                {
                    if (m_MessagesQueue.Count == 0)
                        break;
                    args = m_MessagesQueue.Dequeue();
                    List<DebugHandlerInfo> infos = new List<DebugHandlerInfo>();
                    lock (registrationLock)
                    {
                        foreach (object key in args.Keys)
                        {
                            if (m_Delegates.ContainsKey(key))
                            {
                                infos.AddRange(m_Delegates[key]);
                            }
                        }
                    }

                    foreach (var info in infos)
                    {
                        info.Context.Post(ContextJoinCallback, new object[] { info.Handler, args }); 
                    }
                }
            }
            m_IsQueueThreadRunning = false;
        }

        public static void ContextJoinCallback(object state)
        {
            if (state is object[])
            {
                object[] args = state as object[];

                if (args[0] is DebugOutputDelegate && 
                    args[1] is DebugOutputArgs)
                {
                    (args[0] as DebugOutputDelegate).Invoke(args[1] as DebugOutputArgs);
                }
            }
        }
    }

    public class DebugOutputArgs : EventArgs
    {
        public string Message { get; private set; }

        public object[] Keys { get; set; }

        public DateTime TimeStamp { get; set; }

        public DebugOutputArgs(string message, DateTime timeStamp, params object[] keys)

        {
            this.Keys = keys;
            this.Message = message;
            this.TimeStamp = timeStamp;
        }
    }

    internal class DebugHandlerInfo
    {
        public SynchronizationContext Context { get; private set; }
        public DebugOutputDelegate Handler { get; private set; }
        public object Key { get; private set; }

        public DebugHandlerInfo(object key, SynchronizationContext context, DebugOutputDelegate handler) 
        {
            this.Key = key;
            this.Context = context;
            this.Handler = handler;
        }
    }
}
