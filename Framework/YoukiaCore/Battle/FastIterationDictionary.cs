/*
 * Keeps a key-to-position map beside parallel key and value lists, so lookups go through the map
 * while iteration walks the lists by index in insertion order. Entries can only be added one at a
 * time or all cleared; no single key is ever removed, so the stored positions stay valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace YoukiaCore
{
    /// <summary>A dictionary whose keys and values are also kept in two lists, in the order they were added, for iterating without allocation.</summary>
    public class FastIterationDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// Maps each key to its slot in _keys and _values, so the three collections must change
        /// together, as Add and Clear do.
        /// </summary>
        readonly Dictionary<TKey, int> _index = new Dictionary<TKey, int>();
        readonly List<TKey> _keys = new List<TKey>();
        readonly List<TValue> _values = new List<TValue>();

        /// <summary>
        /// Returns the live list rather than a copy; adding or removing through it would leave
        /// _index pointing at the wrong slots.
        /// </summary>
        public List<TKey> Keys
        {
            get { return _keys; }
        }

        public List<TValue> Values
        {
            get { return _values; }
        }

        public void Add(TKey key, TValue value)
        {
            // The map insert runs first, so a duplicate key throws here before either list grows
            // and the three collections stay the same size.
            _index.Add(key, _keys.Count);
            _keys.Add(key);
            _values.Add(value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            int i;
            if (_index.TryGetValue(key, out i))
            {
                value = _values[i];
                return true;
            }
            value = default(TValue);
            return false;
        }

        public void Clear()
        {
            _index.Clear();
            _keys.Clear();
            _values.Clear();
        }

        /// <summary>Calls func on each pair in order until it returns false.</summary>
        public void Foreach(Func<TKey, TValue, bool> func)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                if (!func(_keys[i], _values[i]))
                    return;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            for (int i = 0; i < _keys.Count; i++)
                yield return new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
