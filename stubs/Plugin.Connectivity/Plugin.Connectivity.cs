// Stand-in for the unserved library Plugin.Connectivity (Xam.Plugin.Connectivity): only the members
// GardeLor calls, written from its callers. ConnectivityImplementation has no device behind it:
// the host sets IsConnected, which raises ConnectivityChanged when the value changes.
#nullable enable annotations
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static IConnectivity? current;
        /// <summary>Defaults to a ConnectivityImplementation that starts connected.</summary>
        public static IConnectivity Current
        {
            get => current ??= new ConnectivityImplementation();
            set => current = value;
        }
    }

    public class ConnectivityImplementation : IConnectivity
    {
        private readonly object gate = new();
        private bool isConnected;

        public ConnectivityImplementation(bool isConnected = true) { this.isConnected = isConnected; }

        public event ConnectivityChangedEventHandler? ConnectivityChanged;

        public bool IsConnected
        {
            get { lock (gate) return isConnected; }
            set
            {
                lock (gate)
                {
                    if (isConnected == value) return;
                    isConnected = value;
                }
                OnConnectivityChanged(new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }

        protected virtual void OnConnectivityChanged(ConnectivityChangedEventArgs e) => ConnectivityChanged?.Invoke(this, e);

        public void Dispose() => ConnectivityChanged = null;
    }
}
