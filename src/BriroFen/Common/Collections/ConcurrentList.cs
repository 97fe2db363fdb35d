/*
 * Guards a List<T> with one lock so each member call runs as a single step against other threads.
 * Compound work such as check-then-insert belongs in Execute, because two separate calls can
 * interleave with other threads. ToList and ToArray return copies that stay stable after the lock
 * is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroFen.Common.Collections
{
    public class ConcurrentList<T>
    {
        /// <summary>
        /// Every member takes this lock before touching list, including the Swap index check.
        /// </summary>
        readonly object sync = new object();
        List<T> list = new List<T>();

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from List&lt;T&gt;,
        /// unlike Swap, which ignores bad indices.
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (sync)
                {
                    return list[index];
                }
            }
            set
            {
                lock (sync)
                {
                    list[index] = value;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (sync)
                {
                    return list.Count;
                }
            }
        }

        public void Add(T item)
        {
            lock (sync)
            {
                list.Add(item);
            }
        }

        public void AddRange(IEnumerable<T> item)
        {
            lock (sync)
            {
                list.AddRange(item);
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                list.Clear();
            }
        }

        public bool Contains(T item)
        {
            lock (sync)
            {
                return list.Contains(item);
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (sync)
            {
                list.CopyTo(array, arrayIndex);
            }
        }

        public int IndexOf(T item)
        {
            lock (sync)
            {
                return list.IndexOf(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (sync)
            {
                list.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (sync)
            {
                return list.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (sync)
            {
                list.RemoveAt(index);
            }
        }

        public void Swap(int firstIndex, int secondIndex)
        {
            lock (sync)
            {
                // Bad or equal indices make Swap do nothing: Swap(0, 5) on a three-item list, or
                // Swap(1, 1), leaves the list unchanged.
                if (ValidateInputForSwap(firstIndex, secondIndex))
                {
                    T temp = list[firstIndex];
                    list[firstIndex] = list[secondIndex];
                    list[secondIndex] = temp;
                }
            }
        }

        public void Execute(Action<List<T>> action)
        {
            lock (sync)
            {
                // A null action does nothing. Otherwise the action gets the live list, not a copy,
                // so its changes stay in this collection.
                if (action == null)
                    return;

                action.Invoke(list);
            }
        }

        public IEnumerable<T> Where(Func<T, bool> predicate)
        {
            lock (sync)
            {
                // Where is deferred: the predicate runs when the caller enumerates, after the lock
                // has been released, not while it is held.
                return list.Where(predicate);
            }
        }

        public T FirstOrDefault(Func<T, bool> predicate = null)
        {
            lock (sync)
            {
                // Without a predicate this returns the first item, or default(T) for an empty
                // list.
                return predicate != null ? list.FirstOrDefault(predicate) : list.FirstOrDefault();
            }
        }

        public T LastOrDefault(Func<T, bool> predicate = null)
        {
            lock (sync)
            {
                return predicate != null ? list.LastOrDefault(predicate) : list.LastOrDefault();
            }
        }

        public bool Any(Func<T, bool> predicate = null)
        {
            lock (sync)
            {
                return predicate != null ? list.Any(predicate) : list.Any();
            }
        }

        public List<T> ToList()
        {
            lock(sync)
            {
                // The copy is taken under the lock, so later Add or Remove calls do not change the
                // returned list.
                return new List<T>(list);
            }
        }

        public T[] ToArray()
        {
            lock (sync)
            {
                return new List<T>(list).ToArray();
            }
        }

        private bool ValidateInputForSwap(int firstIndex, int secondIndex)
        {
            // Both indices must lie in 0..Count-1 and differ; with Count 3 the valid values are 0,
            // 1 and 2.
            return list != null && (firstIndex >= 0 && firstIndex < list.Count) && (secondIndex >= 0 && secondIndex < list.Count) && firstIndex != secondIndex;
        }
    }
}
