/*
 * Gives ConcurrentDictionary calls that never throw on key presence. Add ignores an existing key,
 * Remove ignores a missing one, and AddOrUpdate overwrites.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BriroFen.Common.Collections
{
    public static class ConcurrentDictionaryExtensions
    {
        public static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> instance, TKey key, TValue value)
        {
            instance.TryAdd(key, value);
        }

        public static void Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> instance, TKey key)
        {
            instance.TryRemove(key, out _);
        }

        public static void AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> instance, TKey key, TValue value)
        {
            // The update delegate ignores the old value, so the given value always wins.
            instance.AddOrUpdate(key, value, (keyLocal, valueLocal) => { return value; });
        }

        public static TValue Get<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> instance, TKey key)
        {
            if (instance.TryGetValue(key, out TValue value))
                return value;

            // A stored default value looks the same as a missing key here.
            return default(TValue);
        }
    }
}
