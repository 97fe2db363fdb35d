/*
 * Extends ConcurrentDictionary with non-throwing Add, Remove and Get, an overwriting AddOrUpdate,
 * and a hiding indexer whose setter adds missing keys. These instance members are chosen over the
 * same-named extension methods, so both forms behave alike.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BriroFen.Common.Collections
{
    public class CustomConcurrentDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public CustomConcurrentDictionary() : base() { }

        public CustomConcurrentDictionary(IEnumerable<KeyValuePair<TKey, TValue>> collection) : base(collection) { }

        public CustomConcurrentDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }

        public CustomConcurrentDictionary(int concurrencyLevel, int capacity) : base(concurrencyLevel, capacity) { }

        public CustomConcurrentDictionary(IEnumerable<KeyValuePair<TKey, TValue>> collection, IEqualityComparer<TKey> comparer) : base(collection, comparer) { }

        public CustomConcurrentDictionary(int concurrencyLevel, IEnumerable<KeyValuePair<TKey, TValue>> collection, IEqualityComparer<TKey> comparer) : base(concurrencyLevel, collection, comparer) { }

        public CustomConcurrentDictionary(int concurrencyLevel, int capacity, IEqualityComparer<TKey> comparer) : base(concurrencyLevel, capacity, comparer) { }

        /// <summary>
        /// The new indexer applies only through this type; through a ConcurrentDictionary reference
        /// the base indexer runs. Reading a missing key still throws KeyNotFoundException.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                return base[key];
            }
            set
            {
                if (ContainsKey(key))
                {
                    base[key] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate key leaves the existing value in place and reports nothing.
            this.TryAdd(key, value);
        }

        /// <summary>
        /// Update also inserts when the key is missing.
        /// </summary>
        public void Update(TKey key, TValue value)
        {
            this.AddOrUpdate(key, value);
        }

        public void Remove(TKey key)
        {
            this.TryRemove(key, out _);
        }

        public void AddOrUpdate(TKey key, TValue value)
        {
            // The three-argument call binds to the base AddOrUpdate, not to this method, so there
            // is no recursion. The update delegate ignores the old value.
            this.AddOrUpdate(key, value, (keyLocal, valueLocal) => { return value; });
        }

        public TValue Get(TKey key)
        {
            if (this.TryGetValue(key, out TValue value))
                return value;

            return default(TValue);
        }
    }
}
