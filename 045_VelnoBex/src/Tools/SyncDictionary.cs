/*
 * Wraps a Dictionary so that each single read or write runs under one private lock, letting
 * several threads share it. The lock covers one call only: ContainsKey followed by the indexer is
 * two separate locked steps, and another thread may change the entry between them, so TryGetValue
 * is the one-step lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelnoBex.Tools
{
    public class SyncDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Private, so no outside code can take this lock.
        /// </summary>
        private readonly object syncRoot;
        private Dictionary<TKey, TValue> dict;

        public SyncDictionary()
        {
            syncRoot = new Object();
            dict = new Dictionary<TKey, TValue>();
        }


        #region SyncDictionary<TKey, TValue> members

        /// <summary>
        /// Returns a new SyncDictionary with the same entries; keys and values are assigned, so
        /// reference-type objects are shared between the two.
        /// </summary>
        public SyncDictionary<TKey, TValue> CloneDictionary()
        {
            SyncDictionary<TKey, TValue> newDict = null;
            if (dict != null)
            {
                newDict = new SyncDictionary<TKey, TValue>();
                foreach (KeyValuePair<TKey, TValue> kv in dict)
                {
                    // The indexer setter goes through newDict's own lock for each entry.
                    newDict[kv.Key] = kv.Value;
                }
            }

            return newDict;
        }

        #endregion

        #region IDictionary<TKey, TValue> members

        public void Add(TKey key, TValue value)
        {
            lock (syncRoot)
            {
                // Throws ArgumentException on a duplicate key, whereas the indexer setter
                // overwrites.
                dict.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (syncRoot)
            {
                return dict.ContainsKey(key);
            }
        }

        public bool ContainsValue(TValue value)
        {
            bool contain = false;
            lock (syncRoot)
            {
                // Scans every value, so the lock is held for time proportional to Count.
                contain = dict.ContainsValue(value);
            }

            return contain;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            bool get = false;
            lock (syncRoot)
            {
                // On a missing key, value becomes default(TValue) and false is returned.
                get = dict.TryGetValue(key, out value);
            }

            return get;
        }

        public bool Remove(TKey key)
        {
            lock (syncRoot)
            {
                return dict.Remove(key);
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                lock (syncRoot)
                {
                    // Returns the dictionary's live key view, not a copy; the lock covers only
                    // fetching it, not later reads.
                    return dict.Keys;
                }
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                lock (syncRoot)
                {
                    // Like Keys, a live view of the values.
                    return dict.Values;
                }
            }
        }

        /// <summary>
        /// The getter and the setter both take the lock; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (syncRoot)
                {
                    return dict[key];
                }
            }

            set
            {
                lock (syncRoot)
                {
                    // Adds the key or replaces its value.
                    dict[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey, TValue>> members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            // The explicit collection Add behaves like Add(key, value), throwing on a duplicate
            // key.
            lock (syncRoot)
            {
                ((IDictionary<TKey, TValue>)dict).Add(item);
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                dict.Clear();
            }
        }

        /// <summary>
        /// Checks under the lock.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (syncRoot)
            {
                return ((IDictionary<TKey, TValue>)dict).Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (syncRoot)
            {
                ((IDictionary<TKey, TValue>)dict).CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (syncRoot)
            {
                // Removes only if the key is present and its value equals item.Value under
                // EqualityComparer<TValue>.Default.
                return ((IDictionary<TKey, TValue>)dict).Remove(item);
            }
        }

        public int Count
        {
            get { return dict.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey, TValue>> members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumerates the inner dictionary directly, outside the lock; if another thread
            // changes it meanwhile, the next MoveNext throws InvalidOperationException.
            return ((IDictionary<TKey, TValue>)dict).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IDictionary<TKey, TValue>)dict).GetEnumerator();
        }

        #endregion
    }
}
