// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.WeakSubscription
{
    public class MvxWeakEventSubscription<TSource> : IDisposable where TSource : class
    { public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler) { } public void Dispose() { } }
    public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable where TSource : class
    { public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler) { } public void Dispose() { } }
    public class MvxNotifyPropertyChangedEventSubscription : IDisposable
    { public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler) { } public void Dispose() { } }
    public class MvxNamedNotifyPropertyChangedEventSubscription<T> : IDisposable
    { public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> targetEventHandler) { } public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler) { } public void Dispose() { } }
    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler) => new(source, eventHandler);
        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler) => new(source, property, eventHandler);
        public static MvxNamedNotifyPropertyChangedEventSubscription<object> WeakSubscribe(this INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> eventHandler) => new(source, propertyName, eventHandler);
        public static MvxWeakEventSubscription<System.Collections.Specialized.INotifyCollectionChanged, System.Collections.Specialized.NotifyCollectionChangedEventArgs> WeakSubscribe(this System.Collections.Specialized.INotifyCollectionChanged source, EventHandler<System.Collections.Specialized.NotifyCollectionChangedEventArgs> eventHandler) => new(source, "CollectionChanged", eventHandler);
        public static MvxWeakEventSubscription<System.Windows.Input.ICommand> WeakSubscribe(this System.Windows.Input.ICommand source, EventHandler eventHandler) => new(source, "CanExecuteChanged", eventHandler);
        public static MvxWeakEventSubscription<TSource> WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler) where TSource : class => new(source, eventName, eventHandler);
        public static MvxWeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler) where TSource : class => new(source, eventName, eventHandler);
    }
}
