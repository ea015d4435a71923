/*
 * Adds helpers for the collections that views bind to. They replace all of the contents, remove
 * the first matching item, or reorder an ObservableCollection in place. Sort works out the target
 * order with LINQ and then moves each item into its slot one by one. This way existing items stay
 * in the collection and each change is reported as a move. Every helper throws
 * ArgumentNullException on null arguments.
 */
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GardeLor.App.Core.Shared
{
    public static class ObservableCollectionExtension
    {
        public static void ClearAndAddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            if (items == null) throw new ArgumentNullException(nameof(items));

            // On an ObservableCollection, Clear and each later Add raise separate notifications.
            // When the static type is MvxObservableCollection, C# picks the more specific overload
            // below, which hands the whole replacement to ReplaceWith.
            collection.Clear();

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void ClearAndAddRange<T>(this MvxObservableCollection<T> collection, IEnumerable<T> items)
        {

            if (collection == null) throw new ArgumentNullException(nameof(collection));

            if (items == null) throw new ArgumentNullException(nameof(items));

            collection.ReplaceWith(items);
        }

        public static void RemoveItem<T>(this Collection<T> col, Func<T, bool> match)
        {
            if (col == null) throw new ArgumentNullException(nameof(col));

            if (match == null) throw new ArgumentNullException(nameof(match));

            // At most one item is removed. Returning right after RemoveAt also avoids skipping the
            // element that shifts into index i.
            for (int i = 0; i < col.Count; i++)
            {
                if (match(col[i]))
                {
                    col.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Sorts the items of an observable collection
        /// </summary>
        /// <typeparam name="T">Collection Type Parameter"</typeparam>
        /// <param name="collection">The collection</param>
        /// <param name="selector">The selecor of how the colelction is sorted</param>
        /// <param name="thenBySelectors">Then by selectors, if not supplied the normal ording will be done</param>
        public static void Sort<T>(this ObservableCollection<T> collection, Func<T, IComparable> selector, params Func<T, IComparable>[] thenBySelectors)
        {

            if (collection == null) throw new ArgumentNullException(nameof(collection));

            if (selector == null) throw new ArgumentNullException(nameof(selector));

            if (thenBySelectors == null) throw new ArgumentNullException(nameof(thenBySelectors));

            var orderedEnumerable = collection.OrderBy(selector);
            // Each extra selector breaks ties that the earlier keys leave, and OrderBy and ThenBy
            // are stable. With no extra selectors, Aggregate returns the OrderBy result unchanged.
            orderedEnumerable = thenBySelectors.Aggregate(orderedEnumerable, (current, bySelector) => current.ThenBy(bySelector));

            // The target order is built into a list here, so it is fixed before the collection is
            // rearranged.
            var sortedList = orderedEnumerable.ToList();
            for (var i = 0; i < sortedList.Count; i++)
            {
                var indexOfItem = collection.IndexOf(sortedList[i]);
                if (indexOfItem != i)
                {
                    // For example, [c, a, b] sorted by itself: at i=0, a is found at 1 and
                    // Move(1,0) gives [a, c, b]. At i=1, b is found at 2 and Move(2,1) gives [a,
                    // b, c]. At i=2, c is already in place.
                    collection.Move(indexOfItem, i);
                }
            }
        }


    }
}
