/*
 * Observable collections that are brought to a target order by removing one set of items and
 * inserting another, while keeping items that are already in place. The base class raises one
 * change event per inserted or removed item. The iOS subclass gathers contiguous runs into single
 * range events: it suppresses per-item notifications while it works and raises one combined event
 * afterwards. Update yields exactly the included sequence when the items left after exclusion
 * appear in it in the same relative order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using static System.FormattableString;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection {
    public class UpdateableObservableCollection<T> : ObservableCollection<T> {
        public void Update(IEnumerable<T> excludedItems, IEnumerable<T> includedItems) {
            if (excludedItems == null) {
                throw new System.ArgumentNullException(nameof(excludedItems));
            }

            if (includedItems == null) {
                throw new System.ArgumentNullException(nameof(includedItems));
            }

            ExcludeItems(excludedItems);
            IncludeItems(includedItems);

        }

        protected virtual void IncludeItems(IEnumerable<T> items) {
            var currentIndex = 0;
            foreach (var item in items) {
                // Items match by reference. Example: current [A, C], included [A, B, C]: index 0
                // holds A; index 1 holds C, not B, so B is inserted there; index 2 then holds C.
                // Past the end, ElementAtOrDefault gives default, so the remaining items are
                // appended.
                if (!ReferenceEquals(this.ElementAtOrDefault(currentIndex), item)) {
                    Insert(currentIndex, item);
                }
                currentIndex++;
            }
        }

        protected virtual void ExcludeItems(IEnumerable<T> items) {
            foreach (var item in items) {
                // Items that are not present are ignored.
                this.Remove(item);
            }
        }
    }

    public class UpdateableObservableCollectionForIos<T> : UpdateableObservableCollection<T> {
        readonly struct SuppressEventsDisposable : IDisposable {
            readonly UpdateableObservableCollectionForIos<T> collection;

            public SuppressEventsDisposable(UpdateableObservableCollectionForIos<T> collection) {
                this.collection = collection;
                this.collection.suppressEvents++;
            }

            public void Dispose() {
                this.collection.suppressEvents--;
            }
        }

        /// <summary>
        /// Raised by each SuppressEvents scope and lowered when that scope is disposed; events are
        /// blocked while it is above zero.
        /// </summary>
        int suppressEvents = 0;

        protected override void IncludeItems(IEnumerable<T> items) {
            var currentIndex = 0;

            var pendingItems = new List<T>();

            foreach (var item in items) {
                // Unmatched items wait in pendingItems without moving currentIndex, because they
                // are not in the collection yet. Example: current [A, D], included [A, B, C, D]: B
                // and C wait until D matches at index 1, are inserted there as one range, and
                // currentIndex moves to 4.
                if (!ReferenceEquals(this.ElementAtOrDefault(currentIndex), item)) {
                    pendingItems.Add(item);
                } else {
                    if (pendingItems.Any()) {
                        this.InsertRange(currentIndex, pendingItems);
                        currentIndex += pendingItems.Count;
                        pendingItems.Clear();
                    }
                    currentIndex++;
                }
            }

            if (pendingItems.Any()) {
                this.InsertRange(currentIndex, pendingItems);
            }
        }

        protected override void ExcludeItems(IEnumerable<T> items) {
            var indicesToRemove = new List<int>();

            foreach (var item in items) {
                var index = this.IndexOf(item);
                if (index != -1) {
                    if (indicesToRemove.Any() && indicesToRemove.Last() != index - 1) {
                        this.RemoveRange(indicesToRemove.First(), indicesToRemove.Count);
                        indicesToRemove.Clear();
                        // Removing the run shifts later items left, so the index is looked up
                        // again. Example: [A, B, C, D, E] excluding B, C, E collects 1 and 2,
                        // meets E at 4, removes indices 1 to 2 in one event, then finds E at 2.
                        index = this.IndexOf(item);
                    }
                    indicesToRemove.Add(index);
                }
            }

            if (indicesToRemove.Any()) {
                this.RemoveRange(indicesToRemove.First(), indicesToRemove.Count);
            }
        }

        void InsertRange(int startIndex, IEnumerable<T> items) {
            if (items == null) {
                throw new ArgumentNullException(nameof(items));
            }
            var itemsList = items.ToList();
            using (this.SuppressEvents()) {
                // Inserting in reverse at one index leaves the items in list order.
                foreach (var item in itemsList.AsEnumerable().Reverse()) {
                    this.Insert(startIndex, item);
                }
            }

            var args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                    System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                    itemsList,
                    startIndex);
            this.OnCollectionChanged(args);
        }

        SuppressEventsDisposable SuppressEvents() {
            return new SuppressEventsDisposable(this);
        }

        bool EventsAreSuppressed => this.suppressEvents > 0;

        /// <summary>
        /// Only CollectionChanged is held back; the base class still raises its property change
        /// notifications for each single insert or removal.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            if (this.EventsAreSuppressed) {
                return;
            }
            base.OnCollectionChanged(e);
        }

        void RemoveRange(int start, int count) {
            if (start < 0) {
                throw new ArgumentOutOfRangeException(nameof(start));
            }
            if (count < 0) {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            int end = start + count - 1;
            if (end < 0 || end > this.Count) {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            // The removed items are captured before removal so the event can carry them; removal
            // then runs from the end so the lower indices stay valid.
            var removedItems = this.Skip(start).Take(count).ToList();

            using (this.SuppressEvents()) {
                for (int i = end; i >= start; i--) {
                    this.RemoveAt(i);
                }
            }

            var args = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                    System.Collections.Specialized.NotifyCollectionChangedAction.Remove,
                    removedItems,
                    start);

            this.OnCollectionChanged(args);
        }
    }
}
