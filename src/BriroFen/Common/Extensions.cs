using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace BriroFen.Common
{
    /// <summary>
    /// This class contains extension methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Extension method to list distinct by a defined predicate.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="that"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> that, Func<T, TKey> predicate)
        {
            // Keeps the first element of each key group, in the order the groups first appear.
            return that.GroupBy(predicate).Select(item => item.FirstOrDefault());
        }

        /// <summary>
        /// Extension method to get description of a item of an enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerationValue"></param>
        /// <returns></returns>
        public static string GetDescription<T>(this T enumerationValue) where T : struct
        {
            var type = enumerationValue.GetType();

            // For a value that is not a named member, such as combined flags, GetMember finds
            // nothing and the ToString text is returned.
            var memberInfo = type.GetMember(enumerationValue.ToString());

            if (memberInfo.Length > 0)
            {
                var attributes = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }

            return enumerationValue.ToString();
        }

        /// <summary>
        /// Add or update a value in a dictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddOrOverride<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Add or update a value in a ConcurrentDictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            /// valueLocal ensures that old value is overwritten.
            dictionary.AddOrUpdate(key, value, (keyLocal, valueLocal) => value);
        }

        /// <summary>
        /// This extension allows to search items inside the sub lists.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="R"></typeparam>
        /// <param name="source"></param>
        /// <param name="recursion"></param>
        /// <returns></returns>
        public static IEnumerable<T> Flatten<T, R>(this IEnumerable<T> source, Func<T, R> recursion) where R : IEnumerable<T>
        {
            var list = source.ToList();
            // Selecting and flattening is lazy, so list ends with the source items followed by all
            // descendants, depth-first per child; a null child collection throws in the recursive
            // ToList.
            var children = source.Select(recursion);

            if (children != null)
            {
                foreach (var child in children)
                {
                    list.AddRange(Flatten(child, recursion));
                }
            }

            return list;
        }

        public static bool ContainsExtended(this string source, string toCheck, StringComparison comp)
        {
            // A null source returns false; a null toCheck throws ArgumentNullException.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        public static IEnumerable<T> SelectManyRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> selector)
        {
            // Deferred: each level rebuilds the query chain, so enumerating re-evaluates selector
            // on earlier levels; a cyclic graph never terminates.
            var result = source.SelectMany(selector);
            if (!result.Any())
                return result;

            return result.Concat(result.SelectManyRecursive(selector));
        }
    }

    /// <summary>
    /// This class contains platform extension methods.
    /// </summary>
    public static class PlatformExtensions
    {
        /// <summary>
        /// Method to check if a camera (by obejct id, not by FQID) is ptz enabled
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool IsPtzCamera(this Guid guid)
        {
            // Unknown GUID gives null, which the Item overload turns into false.
            return Helpers.DeviceItem.DeviceItemHelper.Instance.GetCameras().FirstOrDefault(x => x.FQID.ObjectId == guid).IsPtzCamera();
        }
        /// <summary>
        /// Method to check if an item/camera is ptz enabled
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool IsPtzCamera(this Item item)
        {
            // Matches only the exact pair "PTZ" / "Yes", case-sensitive.
            return item != null && item.Properties != null && item.Properties.Contains(new KeyValuePair<string, string>("PTZ", "Yes"));
        }
    }
}
