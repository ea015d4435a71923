// Console host: stands in for 010 SignalRClient (the legacy ASP.NET SignalR hub
// "LivePreview" that tells a preview smap's designer updates). The backend stand-in has no hub,
// so this client is in-process: registering for a token "connects" and remembers the token, and
// NotifyPreviewUpdate (called by a test or the host) raises PreviewUpdateAvailable for a
// registered token, as the hub's DesignerUpdateAvailable push does.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(ISignalRClient), ServiceBehaviour.Singleton)]
    public sealed class SignalRClient : ISignalRClient
    {
        private readonly object gate = new object();
        private readonly HashSet<Guid> tokens = new HashSet<Guid>();
        private bool connected;

        public event EventHandler<bool>? ConnectionChanged;
        public event EventHandler<Guid>? PreviewUpdateAvailable;

        public Task<bool> RegisterForTokenAsync(Guid tokenId)
        {
            bool changed;
            lock (gate)
            {
                changed = !connected;
                connected = true;
                tokens.Add(tokenId);
            }
            if (changed) ConnectionChanged?.Invoke(this, true);
            Out.Log("SignalR: registered for " + tokenId);
            return Task.FromResult(true);
        }

        public Task UnregisterForTokenAsync(Guid tokenId)
        {
            lock (gate)
            {
                if (!connected) return Task.CompletedTask;
                tokens.Remove(tokenId);
            }
            Out.Log("SignalR: unregistered " + tokenId);
            return Task.CompletedTask;
        }

        public Task DisconnectAsync()
        {
            bool changed;
            lock (gate)
            {
                changed = connected;
                connected = false;
            }
            if (changed) ConnectionChanged?.Invoke(this, false);
            return Task.CompletedTask;
        }

        /// <summary>The hub's "designer update available" push; false when the token is not registered.</summary>
        public bool NotifyPreviewUpdate(Guid tokenId)
        {
            lock (gate)
            {
                if (!connected || !tokens.Contains(tokenId)) return false;
            }
            PreviewUpdateAvailable?.Invoke(this, tokenId);
            return true;
        }
    }
}
