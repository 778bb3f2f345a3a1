/*
 * Holds a key object that is set only at construction; the parameterless constructor leaves it
 * null.
 */
namespace Valmebex.UILibrary.Wpf
{
    public class DialogResult
    {
        private object m_Key = null;

        public object Key { get { return m_Key; } }

        public DialogResult(object key)
        {
            m_Key = key;
        }

        public DialogResult() { }
    }
}
