using System.Collections;
using System.Collections.Generic;

namespace DrameLio.Tools
{
    /// <summary>A list of key/value pairs kept in insertion order, also found by key.</summary>
    public class KeyedList<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private List<KeyValuePair<TKey, TValue>> _Items = new List<KeyValuePair<TKey, TValue>>();
        private Dictionary<TKey, TValue> _Index = new Dictionary<TKey, TValue>();

        public int Count { get { return _Items.Count; } }

        public KeyValuePair<TKey, TValue> this[int index] { get { return _Items[index]; } }

        public void Add(TKey key, TValue value)
        {
            _Index.Add(key, value);
            _Items.Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public void Insert(int index, KeyValuePair<TKey, TValue> item)
        {
            _Index.Add(item.Key, item.Value);
            _Items.Insert(index, item);
        }

        public bool ContainsKey(TKey key) { return _Index.ContainsKey(key); }
        public bool TryGetValue(TKey key, out TValue value) { return _Index.TryGetValue(key, out value); }
        public TValue GetValue(int index) { return _Items[index].Value; }

        public bool Remove(TKey key)
        {
            if (!_Index.Remove(key))
                return false;
            _Items.RemoveAll(i => EqualityComparer<TKey>.Default.Equals(i.Key, key));
            return true;
        }

        public void RemoveAt(int index)
        {
            _Index.Remove(_Items[index].Key);
            _Items.RemoveAt(index);
        }

        public void Clear()
        {
            _Index.Clear();
            _Items.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return _Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _Items.GetEnumerator(); }
    }
}
