/*
 * Keeps items of type T in the untyped list that CollectionBase holds and raises CollectionChanged
 * after Add, AddRange, RemoveAt and Remove, so that bound views can follow the changes. The typed
 * methods cast to and from object when they read or write the inner list. Each event goes out
 * after the inner list has changed, and only when a handler is attached.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Valmebex.UILibrary
{
    public class BindableList<T> : CollectionBase, INotifyCollectionChanged
    {
        public void Add(T item)
        {
            List.Add(item);
            // Raised after the insert, so a handler that reads the list already sees the new item.
            NotifyCollectionChanged(NotifyCollectionChangedAction.Add, item);
        }

        public void AddRange(System.Collections.Generic.IEnumerable<T> ItemsToAdd)
        {
            foreach (T item in ItemsToAdd)
            {
                List.Add((object)item);
            }

            // One Add event covers the whole batch and carries the sequence object itself as its
            // changed item, not each element; an empty sequence still raises one event.
            NotifyCollectionChanged(NotifyCollectionChangedAction.Add, ItemsToAdd);
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored: nothing is removed and no event is raised.
        /// </summary>
        public void RemoveAt(int Index)
        {
            // Check to see if there is an item at the supplied index.
            if ((Index >= 0 && Index <= (List.Count - 1)))
            {
                // If so, remove it.
                object p_Item = List[Index];
                // The item was read before removal so that the Remove event can carry it.
                List.RemoveAt(Index);
                NotifyCollectionChanged(NotifyCollectionChangedAction.Remove, (T)p_Item);
            }
        }

        public void Remove(T ItemToRemove)
        {
            // Check to see if the item to be removed is within the list.
            if (List.Contains(ItemToRemove))
            {
                // If so, remove it.
                List.Remove(ItemToRemove);
                // An item that is not in the list leaves it untouched and raises no event.
                NotifyCollectionChanged(NotifyCollectionChangedAction.Remove, ItemToRemove);
            }
        }
        public int Length
        {
            get
            {
                return this.List.Count;
            }
        }

        public bool Contains(T item)
        {
            foreach (T listItem in List)
            {
                // Equals is called on each stored item in turn; an empty list returns false.
                if (listItem.Equals(item)) return true;
            }
            return false;
        }

        public T[] ToArray()
        {
            // Copies through an ArrayList into a new T[], so later writes to the array do not
            // reach the list.
            return (T[])new ArrayList(List).ToArray(typeof(T));
        }


        public T this[int index]
        {
            get { return (T)List[index]; }
            // The setter writes straight to the inner list without calling
            // NotifyCollectionChanged.
            set { List[index] = value; }
        }

        #region INotifyCollectionChanged Implementation
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected void NotifyCollectionChanged(NotifyCollectionChangedAction action, System.Collections.Generic.IEnumerable<T> changedItems)
        {
            // Skipped when no handler is attached, so a list with no binding raises nothing.
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, (object)changedItems));
        }

        protected void NotifyCollectionChanged(NotifyCollectionChangedAction action, T changedItem)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, (object)changedItem));
        }
        #endregion
    }
}
