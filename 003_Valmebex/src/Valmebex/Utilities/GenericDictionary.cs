using System;

namespace Valmebex.Utilities
{
	/// <summary>
	/// GenericDictionary implements a typical key/value 
	/// dictionary structure. This is a characeterized
	/// dictionary class in that it can optionally limit
	/// the length of keys.
	/// </summary>
	[Serializable]
	public class GenericDictionary : System.Collections.DictionaryBase
	{	
		/// <summary>
		/// -1 means the key length is not limited.
		/// </summary>
		private readonly int m_iMaxKeyLength = -1;
		/// <summary>
		/// Initiailizes a new instance of a GenericDictionary
		/// where the maximum length of characters in a key is 
		/// not limited.
		/// </summary>
		public GenericDictionary() : this (-1)
		{
			// Do nothing
		}
		
		/// <summary>
		/// Initializes a new instance of a GenericDictionary
		/// with the maximum key length specified.
		/// </summary>
		/// <param name="iMaxKeyLength">Maximum number of allowable
		/// characters in the key of GenericDictionary.</param>
		public GenericDictionary(int iMaxKeyLength)
		{
			this.m_iMaxKeyLength = iMaxKeyLength;	// Maximum key length
		}

		/// <summary>
		/// Allows direct access to the GenericDictionary via index
		/// using the [] operation.
		/// </summary>
		/// <param name="key">Indexed key into the GenericDictionary.</param>
		/// <returns>The specified object from the index supplied by key.</returns>
		public object this[string key]
		{
			get 
			{
				// Reads go through DictionaryBase, which stores the entries in a Hashtable.
				return Dictionary[key];
			}
			set 
			{
				Dictionary[key] = value;
			}
		}
		
		/// <summary>
		/// The collection of keys present in the GenericDictionary.
		/// </summary>
		public System.Collections.ICollection Keys 
		{ 
			get { return Dictionary.Keys; } 
		}

		/// <summary>
		/// The collection of values present in the GenericDictionary.
		/// </summary>
		public System.Collections.ICollection Values
		{ 
			get { return Dictionary.Values; } 
		}

		/// <summary>
		/// Adds a new object to the GenericDictionary.
		/// </summary>
		/// <param name="strKey">Supplied key for the GenericDictionary entree.</param>
		/// <param name="value">The data object to be added to the GenericDictionary.</param>
		public void Add(string strKey, object value)
		{
			// Adding a key that is already present throws ArgumentException from the underlying
			// Hashtable.
			Dictionary.Add(strKey, value);
		}

		/// <summary>
		/// Determines if the GenericDictionary contains a specified key.
		/// </summary>
		/// <param name="strKey">Supplied key for the GenericDictionary.</param>
		/// <returns>True if the GenericDictionary contains the supplied object, otherwise false.</returns>
		public bool ContainsKey(string strKey)
		{
			// A null key throws ArgumentNullException from the Hashtable rather than returning
			// false.
			return Dictionary.Contains(strKey);
		}

		/// <summary>
		/// Removes the GenericDictionary entry from the GenericDictionary specified by the supplied key.
		/// </summary>
		/// <param name="strKey"></param>
		public void Remove(string strKey) 
		{
			// Removing a missing key does nothing, and the OnValidate and OnRemove hooks do not
			// run for it.
			Dictionary.Remove(strKey);
		}

		/// <summary>
		/// Validates the insert statement to make sure that the key is valid.
		/// </summary>
		/// <param name="objKey">The GenericDictionary key.</param>
		/// <param name="value">The GenericDictionary value that ties to the supplied key.</param>
		protected override void OnInsert(object objKey, object value)
		{
			// The check is on the exact type, and it is repeated in all four hooks, so add, set,
			// remove and validate each reject a non-string or over-length key. A null key fails in
			// GetType with NullReferenceException.
			if (objKey.GetType() == System.Type.GetType("System.String"))
			{
				String sTemp = (String)objKey;
				// With a limit of 8, "ABCDEFGH" passes and "ABCDEFGHI" throws.
				if ((m_iMaxKeyLength != -1) && (sTemp.Length > m_iMaxKeyLength))
					throw new ArgumentException(String.Format("key must be no more than {0} characters in length.", m_iMaxKeyLength), "key");				
			}
			else
				throw new ArgumentException("key must be of type String.", "key");
		}
		
		/// <summary>
		/// Validates the remove statement to make sure that the key is valid before removal is performed.
		/// </summary>
		/// <param name="objKey">The GenericDictionary key.</param>
		/// <param name="value">The GenericDictionary value that ties to the supplied key.</param>
		protected override void OnRemove(object objKey, object value)
		{
			// Same key rule as OnInsert, applied before a removal.
			if (objKey.GetType() == System.Type.GetType("System.String"))
			{
				String sTemp = (String)objKey;
				if ((m_iMaxKeyLength != -1) && (sTemp.Length > m_iMaxKeyLength))
					throw new ArgumentException(String.Format("key must be no more than {0} characters in length.", m_iMaxKeyLength), "key");				
			}
			else
				throw new ArgumentException("key must be of type String.", "key");
		}

		/// <summary>
		/// Validates the OnSet method to ensure that the key is valid before adding the object.
		/// </summary>
		/// <param name="objKey">The GenericDictionary key.</param>
		/// <param name="objOldValue">Old value of the GenericDictionary entry.</param>
		/// <param name="objNewValue">New value of the GenericDictionary entry.</param>
		protected override void OnSet (object objKey, object objOldValue, object objNewValue) 
		{ 
			// Same key rule, applied before a value is replaced or set through the indexer.
			if (objKey.GetType() == System.Type.GetType("System.String"))
			{
				String sTemp = (String)objKey;
				if ((m_iMaxKeyLength != -1) && (sTemp.Length > m_iMaxKeyLength))
					throw new ArgumentException(String.Format("key must be no more than {0} characters in length.", m_iMaxKeyLength), "key");				
			}
			else
				throw new ArgumentException("key must be of type String.", "key");
		}

		/// <summary>
		/// Validate the OnValidate method to ensure that the key is valid.
		/// </summary>
		/// <param name="objKey">The GenericDictionary key.</param>
		/// <param name="value">The GenericDictionary value that ties to the supplied key.</param>
		protected override void OnValidate(object objKey, object value) 
		{ 
			// DictionaryBase calls this before the more specific hooks, so a bad key is usually
			// reported from here first.
			if (objKey.GetType() == System.Type.GetType("System.String"))
			{
				String sTemp = (String)objKey;
				if ((m_iMaxKeyLength != -1) && (sTemp.Length > m_iMaxKeyLength))
					throw new ArgumentException(String.Format("key must be no more than {0} characters in length.", m_iMaxKeyLength), "key");				
			}
			else
				throw new ArgumentException("key must be of type String.", "key");
		}
	}
}
