/*
 * Stores named arguments of any type in one string-keyed dictionary. The typed setters all pass
 * through SetObject, which adds a new key or overwrites an existing one.
 */
using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries
{
    public class CommandSourceArgs
    {
        void SetString(string key, string value)
        {
            this.SetObject(key, value);
        }
        void SetBool(string key, bool value)
        {
            this.SetObject(key, (object)value);
        }
        void SetInteger(string key, int value)
        {
            this.SetObject(key, (object)value);
        }

        public void SetObject(string key, object value)
        {
            if (!m_Args.ContainsKey(key))
                m_Args.Add(key, value);
            else
                m_Args[key] = value;
        }
        /// <summary>
        /// A missing key and a value of another type both give default(T) boxed, so a stored 0 and
        /// an absent int key look the same.
        /// </summary>
        public object GetObject<T>(string key)
        {
            if (m_Args.ContainsKey(key))
            {
                if (m_Args[key] is T)
                    return (T)m_Args[key];
            }
            return default(T);
        }

        private Dictionary<string, object> m_Args = new Dictionary<string, object>();
    }
}
