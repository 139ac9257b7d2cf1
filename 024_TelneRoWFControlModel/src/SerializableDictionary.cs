using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;

namespace DnDotNet.WFControlModel {

	/// <summary>
	/// Writes entries as "ItemCount" plus "Item0".."ItemN-1" pairs so the dictionary can go through
	/// ISerializable formatters; the comparer is not saved, so a deserialized instance uses the
	/// default comparer.
	/// </summary>
	[Serializable]
	public
        class SerializableDictionary<TKey, TVal>
		: Dictionary<TKey, TVal>, ISerializable {

		// C'tor(s)
        public SerializableDictionary() { }
		public SerializableDictionary(IDictionary<TKey, TVal> dictionary)
			: base(dictionary) { }
		public SerializableDictionary(IEqualityComparer<TKey> comparer)
			: base(comparer) { }
		public SerializableDictionary(int capacity)
			: base(capacity) { }
		public SerializableDictionary(IDictionary<TKey, TVal> dictionary,
			IEqualityComparer<TKey> comparer)
			: base(dictionary, comparer) { }
		public SerializableDictionary(int capacity,
			IEqualityComparer<TKey> comparer)
			: base(capacity, comparer) { }

		// Deserialization constructor. 
		protected SerializableDictionary(SerializationInfo info,
			StreamingContext context) {

			// Read the number of values(pairs) that we are to serialize.
			int count = info.GetInt32("ItemCount");

			// Loop through reading the pairs in.
			for (int iValue = 0; iValue < count; ++iValue) {
				// Deserialize the pair.
				KeyValuePair<TKey, TVal> pair =
					(KeyValuePair<TKey, TVal>)info.GetValue(
					string.Format("Item{0}", iValue), typeof(KeyValuePair<TKey, TVal>));

				// Put the pair into our internal data structure.
				base.Add(pair.Key, pair.Value);
			}
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand,
			Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			// Save the amount of items in the dictionary.
			info.AddValue("ItemCount", base.Count);

			// Serialize all the pairs.
			int iValue = 0;
			// Indexes follow enumeration order, and the deserialization constructor reads them
			// back in the same order using the same key names.
			foreach (KeyValuePair<TKey, TVal> pair in this) {
				info.AddValue(string.Format("Item{0}", iValue), pair, typeof(KeyValuePair<TKey, TVal>));
				++iValue;
			}
		}
	}
}
