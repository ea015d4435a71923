using System;
using System.Collections.Generic;
using MvvmCross;

namespace GardeLor.App.Core.Shared
{
    /// <summary>
    /// Extensionshelper methodes for list and dictionaries.
    /// </summary>
    public static class ListExtension
    {
        /// <summary>
        /// Retreives the zero-based index of the first occurrence of an item in a read-only list.
        /// </summary>
        /// <typeparam name="T">Type of elements of the  input IReadOnlyList(T) may be nullable</typeparam>
        /// <param name="value">The item to locate in the read-only list.</param>
        /// <returns>an index or -1 if the object was not found </returns>
        public static int IndexOf<T>(this IReadOnlyList<T> readOnlyList, T value)
        {
            if (readOnlyList == null) throw new ArgumentNullException(nameof(readOnlyList));

            // A null value is rejected, so this cannot be used to find the index of a null entry
            // even when T allows null.
            if (value == null) throw new ArgumentNullException(nameof(value));

            // Count is read once, so the loop does not see items added while it runs.
            int count = readOnlyList.Count;
            // Uses the default comparer for T, so custom Equals on the element type decides a
            // match; the first match wins and later duplicates are never reached.
            var equalityComparer = EqualityComparer<T>.Default;
            for (int i = 0; i < count; i++)
            {
                T entry = readOnlyList[i];

                if (equalityComparer.Equals(entry, value))
                {
                    return i;
                }
            }

            // IndexOf should return -1 when item is not found.
            return -1;


        }

        /// <summary>
        /// Adds or Updates a value for the specified key in the dictionary.
        /// </summary>
        /// <typeparam name="TKey">Type of the Key of the Dictionary.</typeparam>
        /// <typeparam name="TValue">Type of the Value of the Dictionary.</typeparam>
        /// <param name="key">The key of the entry that should be updated, in the case the key did not exist the key will be added..</param>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            if (dict == null) throw new ArgumentNullException(nameof(dict));

            if (key == null) throw new ArgumentNullException(nameof(key));

            // Checks the key first because Add throws on an existing key; the indexer alone would
            // also work, but this keeps both paths explicit.
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// Adds or Updates a value for the specified key in the dictionary.
        /// </summary>
        /// <typeparam name="TKey">Type of the Key of the Dictionary.</typeparam>
        /// <typeparam name="TValue">Type of the Value of the Dictionary.</typeparam>
        /// <param name="key">The key of the entry that should be updated, in the case the key did not exist the key will be added..</param>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, List<TValue>> dict, TKey key, TValue value)
        {
            if (dict == null) throw new ArgumentNullException(nameof(dict));

            if (key == null) throw new ArgumentNullException(nameof(key));

            if (dict.ContainsKey(key))
            {
                // Assumes the stored list is not null; duplicates are kept, so the same value can
                // appear more than once under one key.
                dict[key]
                    .Add(value);
            }
            else
            {
                dict.Add(key, new List<TValue>() { value });
            }
        }
    }
}
