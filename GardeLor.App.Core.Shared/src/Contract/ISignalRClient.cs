using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared.Contract
{
    /// <summary>
    /// Service that manages a SignalR client connection including REST facade calls
    /// to comfortably use the SignalR functionality e.g. for realtime communication,
    /// signal vanish today impulses, etc.
    /// </summary>
    public interface ISignalRClient
    {
        /// <summary>
        /// The bool argument carries the new connection state.
        /// </summary>
        event EventHandler<bool> ConnectionChanged;
        Task DisconnectAsync();

        event EventHandler<Guid> PreviewUpdateAvailable;

        /// <summary>
        /// The result reports whether the registration succeeded; PreviewUpdateAvailable then
        /// raises events carrying the token id.
        /// </summary>
        Task<bool> RegisterForTokenAsync(Guid tokenId);

        Task UnregisterForTokenAsync(Guid tokenId);
    }
}
