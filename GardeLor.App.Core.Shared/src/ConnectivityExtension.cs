/*
 * Lets callers subscribe to connectivity changes through a weak subscription, so a handler does
 * not keep its subscriber alive. A single cached ConnectivityWrapper holds a strong subscription
 * to the IConnectivity event and re-raises it. MvvmCross WeakSubscribe attaches each handler to
 * the wrapper's event by name and returns the disposable that ends the subscription.
 */
using System;
using MvvmCross;
using MvvmCross.WeakSubscription;
using Plugin.Connectivity.Abstractions;

namespace GardeLor.App.Core.Shared
{
    public static class ConnectivityExtension
    {
        private static readonly object lockObj = new object();

        private static ConnectivityWrapper connectivityWrapper;

        public static IDisposable ConnectivityChangedWeakSubscribe(this IConnectivity connectivity,
            EventHandler<ConnectivityChangedEventArgs> eventHandler)
        {
            if (connectivity == null)
            {
                throw new ArgumentNullException(nameof(connectivity));
            }

            if (eventHandler == null)
            {
                throw new ArgumentNullException(nameof(eventHandler));
            }

            lock (lockObj)
            {
                // The cache holds one wrapper. Passing a different IConnectivity instance replaces
                // it, and earlier subscriptions stay on the old wrapper.
                if (!ReferenceEquals(connectivityWrapper?.Connectivity, connectivity))
                {
                    connectivityWrapper = new ConnectivityWrapper(connectivity);
                }

                return connectivityWrapper.WeakSubscribe<ConnectivityWrapper, ConnectivityChangedEventArgs>(
                    nameof(ConnectivityWrapper.ConnectivityChanged), eventHandler);
            }
        }


        private class ConnectivityWrapper
        {
            public ConnectivityWrapper(IConnectivity connectivity)
            {
                Connectivity = connectivity;
                Connectivity.ConnectivityChanged += OnConnectivityChanged;
            }

            public IConnectivity Connectivity { get; }

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

            private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
            {
                // Forwards the original sender, so handlers see the connectivity object rather
                // than the wrapper.
                ConnectivityChanged?.Invoke(sender, e);
            }
        }
    }
}
