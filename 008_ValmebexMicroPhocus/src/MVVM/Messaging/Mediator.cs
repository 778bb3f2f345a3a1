using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Valmebex.MVVM.Messaging
{
    /// <summary>
    /// Delivers messages by key to the [MediatorMessageSink] methods of registered objects,
    /// synchronously and on the posting thread, so a handler may fill in the posted argument
    /// before PostMessage returns. Sinks are held weakly: a view model nobody else holds is
    /// dropped.
    /// </summary>
    public static class Mediator
    {
        private class Sink
        {
            public WeakReference Target;
            public MethodInfo Method;
        }

        private static readonly Dictionary<object, List<Sink>> m_Sinks = new Dictionary<object, List<Sink>>();
        private static readonly object m_Lock = new object();

        /// <summary>
        /// Registers every [MediatorMessageSink] method of the target's type.
        /// </summary>
        public static void Register(object target)
        {
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            lock (m_Lock)
            {
                foreach (var method in methods)
                {
                    foreach (MediatorMessageSinkAttribute sink in method.GetCustomAttributes(typeof(MediatorMessageSinkAttribute), true))
                    {
                        if (method.GetParameters().Length > 1)
                        {
                            throw new InvalidOperationException("A message sink takes no argument or one: " + method.Name);
                        }
                        List<Sink> list;
                        if (!m_Sinks.TryGetValue(sink.MessageKey, out list))
                        {
                            list = new List<Sink>();
                            m_Sinks.Add(sink.MessageKey, list);
                        }
                        list.Add(new Sink { Target = new WeakReference(target), Method = method });
                    }
                }
            }
        }

        public static void PostMessage(object key)
        {
            Deliver(key, null);
        }

        public static void PostMessage<T>(object key, T argument)
        {
            Deliver(key, argument);
        }

        private static void Deliver(object key, object argument)
        {
            List<KeyValuePair<object, MethodInfo>> calls = new List<KeyValuePair<object, MethodInfo>>();
            lock (m_Lock)
            {
                List<Sink> list;
                if (!m_Sinks.TryGetValue(key, out list))
                {
                    return;
                }
                list.RemoveAll(s => !s.Target.IsAlive);
                foreach (var sink in list)
                {
                    object target = sink.Target.Target;
                    if (target != null)
                    {
                        calls.Add(new KeyValuePair<object, MethodInfo>(target, sink.Method));
                    }
                }
            }
            // Called outside the lock, so a handler may post or register in turn.
            foreach (var call in calls)
            {
                try
                {
                    call.Value.Invoke(call.Key, call.Value.GetParameters().Length == 0 ? null : new[] { argument });
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
