using System;
using System.Collections;

namespace Valmebex.Utilities
{
	/// <summary>
	/// WinCEDictionaryBase is basically a replacement for the Dictionary class now missing from .NETCF.
	/// </summary>
	public abstract class WinCEDictionaryBase : IDictionary 
	{
		/// <summary>
		/// Gets the IDictionary interface.
		/// </summary>
		protected IDictionary Dictionary 
		{ 
			// Returns this, so subclasses that write through Dictionary reach the explicit
			// IDictionary members and their On* hooks, as they would with DictionaryBase.
			get { return this; } 
		}
		/// <summary>
		/// The entries of the dictionary.
		/// </summary>
		private ArrayList m_lstEntries = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the WinCEDictionaryBase class.
		/// </summary>
		public WinCEDictionaryBase()
		{
		}

		/// <summary>
		/// Returns the keys in the WinCEDictionaryBase
		/// </summary>
		ICollection IDictionary.Keys 
		{
			get
			{
				// Builds a new snapshot on each call, so changing the returned list does not touch
				// the dictionary.
				ArrayList lstKeys = new ArrayList();

				foreach (DictionaryEntry entry in m_lstEntries)
					lstKeys.Add(entry.Key);

				return lstKeys;
			}
		}

		/// <summary>
		/// Returns the values in the WinCEDictionaryBase
		/// </summary>
		ICollection IDictionary.Values 
		{
			get 
			{ 
				ArrayList lstValues = new ArrayList();

				foreach (DictionaryEntry entry in m_lstEntries)
					lstValues.Add(entry.Value);

				return lstValues;
			}
		}
		
		/// <summary>
		/// Indicates whether or not the WinCEDictionaryBase is in read-only mode.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a dictionary enumerator.
		/// </summary>
		/// <returns></returns>
		public IDictionaryEnumerator GetEnumerator() 
		{
			return new EntryEnumerator(m_lstEntries.GetEnumerator());
		}

		/// <summary>
		/// Enumerates the DictionaryEntry items of the entry list.
		/// </summary>
		private class EntryEnumerator : IDictionaryEnumerator
		{
			private IEnumerator m_enum;

			public EntryEnumerator(IEnumerator e) { m_enum = e; }
			public DictionaryEntry Entry { get { return (DictionaryEntry)m_enum.Current; } }
			public object Key { get { return Entry.Key; } }
			public object Value { get { return Entry.Value; } }
			public object Current { get { return m_enum.Current; } }
			public bool MoveNext() { return m_enum.MoveNext(); }
			public void Reset() { m_enum.Reset(); }
		}

		/// <summary>
		/// Gets or sets a value using an object type
		/// </summary>
		object IDictionary.this[ object key ]
		{
			get 
			{
				// The search is linear and uses Equals on the stored key. A missing key returns
				// null, the same as a key whose stored value is null.
				object oReturn = null;

				foreach (DictionaryEntry entry in m_lstEntries) 
				{
					if (entry.Key.Equals(key))
					{
						oReturn = entry.Value;
						break;
					}
				}

				return oReturn;
			}

			/*[javadoc]
			 * set value
			 * @param key key of element to operate on
			 * @param value new value of element
			 */
			set
			{
				// An existing key is replaced; a missing key is added. The return right after
				// changing the list is required, because ArrayList's enumerator throws if it moves
				// on after the list is modified.
				foreach (DictionaryEntry entry in m_lstEntries) 
				{
					if (entry.Key.Equals(key))
					{
						// Both hooks run before the list changes, so an exception from either
						// leaves the old entry in place.
						OnValidate(key, value);
						OnSet(key, entry.Value, value);
						m_lstEntries.Remove(entry);
						// The replaced entry is appended, so it moves to the end of the
						// enumeration order.
						m_lstEntries.Add(new DictionaryEntry(key, value));
						// entry is a struct copy, so entry.Value here is still the old value.
						OnSetComplete(key, entry.Value, value);
						return;
					}
				}
				((IDictionary)this).Add(key, value);
			}
		}

		/// <summary>
		/// Removes a value from the WinCEDictionaryBase using an object as the key
		/// </summary>
		/// <param name="key">Key value</param>
		void IDictionary.Remove( object key )
		{
			// The break after Remove is required for the same enumerator reason as in the setter.
			// A missing key is ignored.
			foreach (DictionaryEntry entry in m_lstEntries) 
			{
				if (entry.Key.Equals(key))
				{
					// The hook runs before the removal, so throwing from OnRemove keeps the entry.
					OnRemove(key, entry.Value);
					m_lstEntries.Remove(entry);
					OnRemoveComplete(key, entry.Value);
					break;
				}
			}
		}

		/// <summary>
		/// Determines whether the WinCEDictionary contains an element with the 
		/// supplied object key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Contains( object key )
		{
			bool bRetVal = false;

			foreach (DictionaryEntry entry in m_lstEntries) 
			{
				if (entry.Key.Equals(key))
				{
					bRetVal = true;
					break;
				}
			}
			
			return bRetVal;
		}

		/// <summary>
		/// Clears the WinCEDictionary.
		/// </summary>
		public void Clear() 
		{
			// The hooks bracket the clear in the same order that DictionaryBase uses.
			OnClear();
			m_lstEntries.Clear();
			OnClearComplete();
		}
		
		/// <summary>
		/// No duplicate check is made here: a second Add with an equal key appends another entry,
		/// and lookups return the first one.
		/// </summary>
		void IDictionary.Add( object key, object value )
		{
			OnValidate(key, value);
			OnInsert(key, value);
			m_lstEntries.Add(new DictionaryEntry(key, value));
			OnInsertComplete(key, value);
		}

		/// <summary>
		/// Determines whether the WinCEDictionary is of fixed size.
		/// </summary>
		public bool IsFixedSize 
		{
			get { return false; }
		}

		/// <summary>
		/// Determines whether access to the WinCEDictionary is syncrhonized.
		/// </summary>
		public bool IsSynchronized 
		{
			get { return false; }
		}

		/// <summary>
		/// Get a count of the elements in the WinCEDictionary.
		/// </summary>
		public int Count 
		{
			get { return m_lstEntries.Count; }
		}

		/// <summary>
		/// Copies the WinCEDictionary to a one-dimensional array at the
		/// specified index.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(Array array, int index) 
		{
			// The array must also have room for Count items from index onward, or SetValue throws.
			if (array == null) 
				throw new ArgumentNullException("Null array reference", "array");
			else if (index < 0) 
				throw new ArgumentOutOfRangeException("Index is out of range", "index");
			else if (array.Rank > 1) 
				throw new ArgumentException("Array is multi-dimensional", "array");
			else 
			{
				foreach (DictionaryEntry entry in m_lstEntries)
				{
					// Stores DictionaryEntry values, not the bare keys or values.
					array.SetValue(entry, index);
					index++;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the IEnumerable instance is synchronized.
		/// </summary>
		public object SyncRoot 
		{
			// The entry list itself serves as the lock object.
			get { return m_lstEntries; }
		}

		/// <summary>
		/// Gets an enumerator.
		/// </summary>
		/// <returns></returns>
		IEnumerator IEnumerable.GetEnumerator() 
		{
			// Yields DictionaryEntry items in list order.
			return m_lstEntries.GetEnumerator();
		}

		/// <summary>
		/// Occurs when the WinCEDictionary is cleared.
		/// Can be overriden.
		/// </summary>
		protected virtual void OnClear() 
		{}

		/// <summary>
		/// Occurs when the WinCEDictionary is finished clearing itself.
		/// Can be overriden.
		/// </summary>
		protected virtual void OnClearComplete() 
		{}

		/// <summary>
		/// Occurs when an element is retrieved from the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="currentValue"></param>
		/// <returns></returns>
		protected virtual object OnGet(object key, object currentValue) 
		{ 
			// Matches on both key and value, and returns the whole DictionaryEntry boxed as an
			// object, not the value.
			object oReturn = null;

			foreach (DictionaryEntry entry in m_lstEntries)
			{
				if ( (entry.Key.Equals(key)) && (entry.Value.Equals(currentValue)) )
				{
					oReturn = entry;
					break;
				}	
			}
			
			return oReturn;
		}

		/// <summary>
		/// Occurs prior to a new item being added to the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		protected virtual void OnInsert(object key, object value) 
		{}

		/// <summary>
		/// Occurs once an item has been added to the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		protected virtual void OnInsertComplete(object key, object value) 
		{}

		/// <summary>
		/// Occurs prior to an item being removed from the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		protected virtual void OnRemove(object key, object value) 
		{}

		/// <summary>
		/// Occurs once an item has been removed from the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		protected virtual void OnRemoveComplete(object key, object value) 
		{}

		/// <summary>
		/// Occurs prior to an item being replaced in the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected virtual void OnSet(object key, object oldValue, object newValue) 
		{}

		/// <summary>
		/// Occurs once an item has been replaced in the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected virtual void OnSetComplete(object key, object oldValue, object newValue) 
		{}

		/// <summary>
		/// Occurs prior to any modification of the WinCEDictionary.
		/// Can be overriden.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		protected virtual void OnValidate(object key, object value) 
		{}
	}
}
