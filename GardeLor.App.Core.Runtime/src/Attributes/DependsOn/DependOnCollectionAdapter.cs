/*
 * Watches the collection-valued public properties of one view model and turns their
 * CollectionChanged events into DependsOn notifications. The constructor scans properties whose
 * declared type implements INotifyCollectionChanged and subscribes to each non-null value. When a
 * watched collection changes, OnCollectionChanged finds every property name mapped to that
 * instance and passes each one to DependsOnAttribute.RaiseDependencies. UpdateIfNecessary re-reads
 * one reassigned property, or rescans all of them when given an empty name. Two dictionaries keyed
 * by property name, one holding the collection and one its subscription handle, are kept in step
 * by UpdateNotifiableCollections and share a single lock.
 */
namespace GardeLor.App.Core.Runtime.Attributes.DependsOn
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reflection;
    using MvvmCross.ViewModels;
    using MvvmCross.WeakSubscription;
    using GardeLor.App.Core.Shared;

    public class DependOnCollectionAdapter
    {
        private readonly IMvxNotifyPropertyChanged notifyPropertyChangedItem;
        private readonly object collectionLock;
        private readonly IDictionary<string, INotifyCollectionChanged> collectionDic;
        private readonly IDictionary<string, IDisposable> collectionWeakEventSubscription;

        public DependOnCollectionAdapter(IMvxNotifyPropertyChanged notifyPropertyChangedItem)
        {
            if (notifyPropertyChangedItem is null)
            {
                throw new ArgumentNullException(nameof(notifyPropertyChangedItem));
            }

            this.collectionLock = new object();
            this.collectionDic = new Dictionary<string, INotifyCollectionChanged>();
            this.collectionWeakEventSubscription = new Dictionary<string, IDisposable>();

            this.notifyPropertyChangedItem = notifyPropertyChangedItem;
            // Runs last because the scan reads notifyPropertyChangedItem and fills both
            // dictionaries created above.
            this.InitializeNotifiableCollections();
        }

        public void UpdateIfNecessary(string collectionName)
        {
            if (collectionName is null)
            {
                throw new ArgumentNullException(nameof(collectionName));
            }

            if (collectionName.IsNullOrEmpty())
            {
                this.InitializeNotifiableCollections();

                return;
            }

            lock (this.collectionLock)
            {
                // Only names that are already tracked are refreshed. A property that was null at
                // the last scan, or was later set to null and dropped, is ignored here until a
                // rescan with an empty name.
                if (!this.collectionDic.ContainsKey(collectionName))
                {
                    return;
                }

                // A missing property, or a value that is not INotifyCollectionChanged, gives null,
                // which drops the entry and its subscription.
                var propertyValue = this.notifyPropertyChangedItem.GetType().GetProperty(collectionName)?.GetValue(this.notifyPropertyChangedItem) as INotifyCollectionChanged;

                this.UpdateNotifiableCollections(collectionName, propertyValue);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            lock (this.collectionLock)
            {
                // Matching is by reference, so one collection instance held by two properties
                // raises dependencies for both names.
                foreach (var propertyName in this.collectionDic.Where(nc => sender == nc.Value).Select(nc => nc.Key))
                {
                    DependsOnAttribute.RaiseDependencies(this.notifyPropertyChangedItem, propertyName);
                }
            }
        }

        private void InitializeNotifiableCollections()
        {
            lock (this.collectionLock)
            {
                var notifyableCollectionProperties = this.notifyPropertyChangedItem.GetType().GetProperties().Where(p => typeof(INotifyCollectionChanged).IsAssignableFrom(p.PropertyType));
                foreach (var propertyInfo in notifyableCollectionProperties)
                {
                    // A property that now returns null is skipped, so any earlier entry for it
                    // stays in place.
                    if (!(propertyInfo.GetValue(this.notifyPropertyChangedItem) is INotifyCollectionChanged collection))
                    {
                        continue;
                    }

                    this.UpdateNotifiableCollections(propertyInfo.Name, collection);
                }
            }
        }

        private void UpdateNotifiableCollections(string propertyName, INotifyCollectionChanged? collection)
        {
            // Removing and disposing first keeps both dictionaries free of this key, so the Adds
            // below cannot hit a duplicate and a replaced collection no longer reaches
            // OnCollectionChanged. Both callers already hold collectionLock.
            this.collectionDic.Remove(propertyName);
            if (this.collectionWeakEventSubscription.TryGetValue(propertyName, out var dispose))
            {
                dispose.Dispose();
                this.collectionWeakEventSubscription.Remove(propertyName);
            }

            if (collection is null)
            {
                return;
            }

            this.collectionDic.Add(propertyName, collection);
            this.collectionWeakEventSubscription.Add(propertyName, collection.WeakSubscribe(this.OnCollectionChanged));
        }
    }
}
