/*
 * Keeps a list of FieldBase items and raises events when a field is added, when one is removed,
 * and when a contained field's value changes. Add and Insert raise FieldAdded only for an item
 * that was not already in the list, and Remove raises FieldRemoved only for an item that was
 * present. The constructor subscribes the collection's own handlers to those two events. As a
 * result, a field added through them has its ValueChanged hooked and forwarded as
 * FieldValueChanged, and it is unhooked again on removal. Clear goes through Remove, so each field
 * is announced and unhooked as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valmebex.Commands.Fields
{
    public class FieldCollection : IList<FieldBase>
    {
        public event EventHandler<FieldsChangedEventArgs> FieldAdded;
        public event EventHandler<FieldsChangedEventArgs> FieldRemoved;
        public event EventHandler<FieldValueChangedEventArgs> FieldValueChanged;

        /// <summary>
        /// Backing list that every IList member forwards to; the collection adds events only around
        /// changes to it.
        /// </summary>
        private List<FieldBase> m_Fields = new List<FieldBase>();

        public FieldCollection()
        {
            // These handlers are subscribed first, so a field's ValueChanged hook is in place
            // before any outside FieldAdded subscriber runs.
            FieldAdded += FieldCollection_FieldAdded;
            FieldRemoved += FieldCollection_FieldRemoved;
        }

        //Pass thru methods
#pragma warning disable 1591
        public FieldBase Find(Predicate<FieldBase> match) { return m_Fields.Find(match); }
        public void ForEach(Action<FieldBase> action) { m_Fields.ForEach(action); }
#pragma warning restore 1591

        public void Add(FieldBase item)
        {
            // Adding an item that is already present does nothing and raises no event, so Add
            // subscribes to a field at most once.
            if (!m_Fields.Contains(item))
            {
                m_Fields.Add(item);
                if (FieldAdded != null) FieldAdded(this, new FieldsChangedEventArgs(item, null));
            }
        }

        public void Clear()
        {
            // The list is copied to an array first because Remove changes m_Fields, and
            // enumerating the list while it changes would throw InvalidOperationException.
            foreach (FieldBase field in m_Fields.ToArray())
            {
                Remove(field);
            }
        }

        public bool Contains(FieldBase item)
        {
            return m_Fields.Contains(item);
        }

        public void CopyTo(FieldBase[] array, int arrayIndex)
        {
            m_Fields.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_Fields.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(FieldBase item)
        {
            if (m_Fields.Contains(item))
            {
                m_Fields.Remove(item);
                if (FieldRemoved != null) FieldRemoved(this, new FieldsChangedEventArgs(null, item));
            }
            return true;
        }

        public IEnumerator<FieldBase> GetEnumerator()
        {
            return m_Fields.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Fields.GetEnumerator();
        }

        public int IndexOf(FieldBase item)
        {
            return m_Fields.IndexOf(item);
        }

        public void Insert(int index, FieldBase item)
        {
            // Presence has to be checked before inserting, since afterwards Contains would always
            // be true; an item that is already present is inserted a second time without another
            // FieldAdded or subscription.
            bool isNew = !m_Fields.Contains(item);
            m_Fields.Insert(index, item);
            if (isNew)
            {
                if (FieldAdded != null) FieldAdded(this, new FieldsChangedEventArgs(item, null));
            }
        }

        public void RemoveAt(int index)
        {
            // Indexes at or past Count are ignored; a lower index goes through Remove, so
            // FieldRemoved is raised for the field that was there.
            if (m_Fields.Count > index) Remove(m_Fields[index]);
        }

        public FieldBase this[int index]
        {
            get
            {
                return m_Fields[index];
            }
            set
            {
                // The setter removes the old item and puts the new one at index; a value already
                // in the list, or an index at or past the end, falls back to Add.
                RemoveAt(index);
                // With three fields and index 2, removal leaves two, so 2 < 2 fails and Add
                // appends the value, which lands at position 2 again.
                if (index < m_Fields.Count && !m_Fields.Contains(value)) Insert(index, value);
                else Add(value);
            }
        }

        private void FieldCollection_FieldRemoved(object sender, FieldsChangedEventArgs e)
        {
            // Unhooks the removed field so its later value changes are no longer relayed by this
            // collection.
            e.OldField.ValueChanged -= new FieldBase.ValueChangedDelegate(Field_ValueChanged);
        }

        private void FieldCollection_FieldAdded(object sender, FieldsChangedEventArgs e)
        {
            e.NewField.ValueChanged += new FieldBase.ValueChangedDelegate(Field_ValueChanged);
        }

        private void Field_ValueChanged(object sender, ValueChangedEventsArgs<object> e)
        {
            // Relays the field's change with the collection as sender, taking the changed field
            // and both values from the field's own event args.
            if (FieldValueChanged != null) FieldValueChanged(this, new FieldValueChangedEventArgs(e.Field, e.NewValue, e.OldValue));
        }
    }
}
