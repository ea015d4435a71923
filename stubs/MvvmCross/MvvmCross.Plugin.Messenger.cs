// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Imitates the MvvmCross messenger plugin: a message base that carries its sender, a
    /// disposable subscription token, the messenger interface and an in-memory hub. Subscribe and
    /// SubscribeOnMainThread wrap the typed action, store it under a Guid in a locked list and
    /// return a token whose Dispose removes that entry. Publish first drops entries whose weakly
    /// held subscription was collected, then gathers the matching live subscriptions under the
    /// lock. It calls them outside the lock, skipping any that an earlier subscriber unsubscribed.
    /// A weak entry stays alive only while its token, which holds the subscription, is reachable.
    /// </summary>
    public abstract class MvxMessage { protected MvxMessage(object sender) { Sender = sender; } public object Sender { get; } }
    /// <summary>
    /// Returned by Subscribe. It keeps the subscription (and so a weakly held delivery action)
    /// alive; Dispose unsubscribes.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action? disposeMe;
        private readonly object? dependent;
        public MvxSubscriptionToken() { }
        public MvxSubscriptionToken(Guid id, Action disposeMe, object? dependentObject = null) { Id = id; this.disposeMe = disposeMe; dependent = dependentObject; }
        public Guid Id { get; } = Guid.NewGuid();
        public void Dispose() => Interlocked.Exchange(ref disposeMe, null)?.Invoke();
    }
    public enum MvxReference { Weak, Strong }
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string? tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string? tag = null) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;
    }
}

namespace MvvmCross.Plugin.Messenger
{
    using System.Linq;

    /// <summary>
    /// Delivers a published message, synchronously on the publishing thread, to every live
    /// subscription whose message type is the message's type or a base of it. SubscribeOnMainThread
    /// delivers inline as well (there is no UI thread here) but catches the subscriber's exception and
    /// reports it through DeliveryFailed, as MvvmCross's main-thread dispatch masks it; exceptions of
    /// Subscribe subscribers reach the publisher. MvxReference.Weak: the hub holds the subscription
    /// weakly and the token holds it strongly, so delivery stops when the token is disposed or
    /// collected. MvxReference.Strong: delivery stops only on Dispose/Unsubscribe.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Subscription(Type messageType, Action<MvxMessage> action, bool mainThread, string? tag) { MessageType = messageType; Action = action; MainThread = mainThread; Tag = tag; }
            public Guid Id { get; } = Guid.NewGuid();
            public Type MessageType { get; }
            public Action<MvxMessage> Action { get; }
            public bool MainThread { get; }
            public string? Tag { get; }
        }

        private sealed class Entry
        {
            private readonly Subscription? strong;
            private readonly WeakReference<Subscription>? weak;
            public Entry(Subscription subscription, MvxReference reference)
            {
                Id = subscription.Id; MessageType = subscription.MessageType;
                if (reference == MvxReference.Strong) strong = subscription; else weak = new WeakReference<Subscription>(subscription);
            }
            public Guid Id { get; }
            public Type MessageType { get; }
            public Subscription? Target => strong ?? (weak != null && weak.TryGetTarget(out var s) ? s : null);
        }

        private readonly object gate = new();
        private readonly List<Entry> entries = new();

        /// <summary>Exceptions thrown by SubscribeOnMainThread subscribers.</summary>
        public event EventHandler<MvxMessageDeliveryFailedEventArgs>? DeliveryFailed;

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string? tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), Wrap(deliveryAction), false, reference, tag);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string? tag = null) where TMessage : MvxMessage
            => Add(typeof(TMessage), Wrap(deliveryAction), true, reference, tag);

        private static Action<MvxMessage> Wrap<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
            return message => deliveryAction((TMessage)message);
        }

        private MvxSubscriptionToken Add(Type messageType, Action<MvxMessage> deliveryAction, bool mainThread, MvxReference reference, string? tag)
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription(messageType, deliveryAction, mainThread, tag);
            lock (gate) entries.Add(new Entry(subscription, reference));
            return new MvxSubscriptionToken(subscription.Id, () => Remove(subscription.Id), subscription);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId == null) return;
            mvxSubscriptionId.Dispose();
            Remove(mvxSubscriptionId.Id);
        }

        private void Remove(Guid id)
        {
            lock (gate) entries.RemoveAll(e => e.Id == id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            // Matching the runtime type with IsAssignableFrom lets subscribers of a base type
            // receive derived messages; MvvmCross's hub looks up only the subscribers registered
            // for the exact message type.
            var messageType = message.GetType();
            var targets = new List<Subscription>();
            lock (gate)
            {
                entries.RemoveAll(e => e.Target == null);
                foreach (var entry in entries)
                    if (entry.MessageType.IsAssignableFrom(messageType) && entry.Target is { } s)
                        targets.Add(s);
            }

            foreach (var subscription in targets)
            {
                lock (gate)
                    if (!entries.Any(e => e.Id == subscription.Id)) continue; // unsubscribed by an earlier subscriber
                if (!subscription.MainThread)
                {
                    subscription.Action(message);
                    continue;
                }
                try
                {
                    subscription.Action(message);
                }
                catch (Exception e)
                {
                    ReportFailure(message, e);
                }
            }
        }

        private void ReportFailure(MvxMessage message, Exception exception)
        {
            var handler = DeliveryFailed;
            if (handler != null) handler(this, new MvxMessageDeliveryFailedEventArgs(message, exception));
            else System.Diagnostics.Trace.TraceError($"MvxMessengerHub: subscriber of {message.GetType().Name} failed: {exception}");
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (gate) return entries.Any(e => e.MessageType == typeof(TMessage) && e.Target != null);
        }

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (gate) return entries.Count(e => e.MessageType == typeof(TMessage) && e.Target != null);
        }
    }

    public class MvxMessageDeliveryFailedEventArgs : EventArgs
    {
        public MvxMessageDeliveryFailedEventArgs(MvxMessage message, Exception exception) { Message = message; Exception = exception; }
        public MvxMessage Message { get; }
        public Exception Exception { get; }
    }
}
