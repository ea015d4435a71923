/*
 * Read-only contract for the backend, SignalR and app-info endpoints, per-platform App Center ids
 * and push settings; it only exposes getters.
 */
namespace GardeLor.App.Core.Shared.Contract
{
    public interface IAppConfiguration
    {
        /// <summary>
        ///     API specific configuration
        /// </summary>
        string BackendApiEndpoint { get; }

        string SignalREndpoint { get; }
        string AppInfoEndpoint { get; }

        // App-Center settings...
        string AppCenterIdDroid { get; }
        /// <summary>
        /// Each platform build reads its own App Center id.
        /// </summary>
        string AppCenterIdiOS { get; }
        string AppCenterIdUWP { get; }

        // Push Notification settings...
        string PushGoogleSenderId { get; }

        string iOSIdentifier { get; }
    }
}
