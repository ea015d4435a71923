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
    using System.Reflection;

    /// <summary>
    /// Subscribes a handler to a named event of a source (found by reflection on the source's runtime
    /// type, then on TSource and its interfaces) until Dispose. The source holds only this
    /// subscription object; the handler's target object is held weakly (delivery stops and the
    /// subscription detaches once it is collected), except for compiler-generated closures and static
    /// handlers, which are held strongly because nothing else keeps a closure alive.
    /// </summary>
    public abstract class MvxWeakEventSubscriptionBase<TEventArgs> : IDisposable
    {
        /// <summary>
        /// Imitates the MvvmCross weak event subscriptions: each instance attaches its own private
        /// handler to the source's event through reflection and forwards each raised event to the
        /// caller's handler. Static handlers and handlers whose target type is compiler-generated
        /// are kept as the delegate itself. Any other handler is reduced to its method plus a weak
        /// reference to its target, and a new delegate is built on every delivery. Once that target
        /// is collected, the next event detaches the subscription instead of delivering it. The
        /// source is also held weakly, so Dispose detaches only while the source lives, and a
        /// second Dispose does nothing. The derived classes fix the handler type, and the
        /// named-property class filters events through ShouldDeliver.
        /// </summary>
        private readonly object? sourceStrong;
        private readonly WeakReference? sourceWeak;
        private readonly EventInfo eventInfo;
        private readonly Delegate ourHandler;
        private readonly MethodInfo handlerMethod;
        private readonly WeakReference? weakTarget;
        private readonly Delegate? strongHandler;
        private bool subscribed;

        protected MvxWeakEventSubscriptionBase(object source, string sourceEventName, Delegate targetEventHandler, Type sourceType)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (string.IsNullOrEmpty(sourceEventName)) throw new ArgumentNullException(nameof(sourceEventName));
            if (targetEventHandler == null) throw new ArgumentNullException(nameof(targetEventHandler));

            eventInfo = FindEvent(source.GetType(), sourceType, sourceEventName)
                        ?? throw new ArgumentException($"Event '{sourceEventName}' not found on {source.GetType().FullName}", nameof(sourceEventName));

            handlerMethod = targetEventHandler.Method;
            var target = targetEventHandler.Target;
            if (target == null || target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                strongHandler = targetEventHandler;
            else
                weakTarget = new WeakReference(target);

            sourceWeak = new WeakReference(source);
            var onEvent = typeof(MvxWeakEventSubscriptionBase<TEventArgs>).GetMethod(nameof(OnSourceEvent), BindingFlags.Instance | BindingFlags.NonPublic)!;
            ourHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, onEvent);
            eventInfo.AddEventHandler(source, ourHandler);
            subscribed = true;
        }

        private static EventInfo? FindEvent(Type runtimeType, Type declaredType, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            var found = runtimeType.GetEvent(name, flags) ?? declaredType.GetEvent(name, flags);
            if (found != null) return found;
            foreach (var itf in declaredType.GetInterfaces())
                if ((found = itf.GetEvent(name, flags)) != null) return found;
            foreach (var itf in runtimeType.GetInterfaces())
                if ((found = itf.GetEvent(name, flags)) != null) return found;
            return null;
        }

        protected virtual bool ShouldDeliver(TEventArgs args) => true;

        private void OnSourceEvent(object? sender, TEventArgs args)
        {
            if (!ShouldDeliver(args)) return;
            if (strongHandler != null)
            {
                Invoke(strongHandler, sender, args);
                return;
            }
            var target = weakTarget!.Target;
            if (target == null)
            {
                Dispose();
                return;
            }
            Invoke(Delegate.CreateDelegate(HandlerType, target, handlerMethod), sender, args);
        }

        private static void Invoke(Delegate handler, object? sender, TEventArgs args)
        {
            switch (handler)
            {
                case EventHandler<TEventArgs> typed: typed(sender, args); break;
                case EventHandler plain: plain(sender, (args as EventArgs) ?? EventArgs.Empty); break;
                default: throw new InvalidOperationException("Unexpected handler type " + handler.GetType());
            }
        }

        protected abstract Type HandlerType { get; }

        public void Dispose()
        {
            if (!subscribed) return;
            subscribed = false;
            var source = sourceWeak?.Target;
            if (source != null) eventInfo.RemoveEventHandler(source, ourHandler);
        }
    }

    public class MvxWeakEventSubscription<TSource> : MvxWeakEventSubscriptionBase<EventArgs> where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler)
            : base(source, sourceEventName, targetEventHandler, typeof(TSource)) { }
        protected override Type HandlerType => typeof(EventHandler);
    }

    public class MvxWeakEventSubscription<TSource, TEventArgs> : MvxWeakEventSubscriptionBase<TEventArgs> where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : base(source, sourceEventName, targetEventHandler, typeof(TSource)) { }
        protected override Type HandlerType => typeof(EventHandler<TEventArgs>);
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, nameof(INotifyPropertyChanged.PropertyChanged), targetEventHandler) { }
    }

    /// <summary>Delivers only changes of the named property (and "all properties", an empty or null name).</summary>
    public class MvxNamedNotifyPropertyChangedEventSubscription<T> : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        private readonly string propertyName;
        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : this(source, MvvmCross.ViewModels.MvxPropertyNames.Of(property), targetEventHandler) { }
        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, nameof(INotifyPropertyChanged.PropertyChanged), targetEventHandler)
        { this.propertyName = propertyName; }
        protected override bool ShouldDeliver(PropertyChangedEventArgs args)
            => string.IsNullOrEmpty(args?.PropertyName) || args!.PropertyName == propertyName;
    }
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
