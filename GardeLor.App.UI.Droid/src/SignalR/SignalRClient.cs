/*
 * Keeps a client connection to the LivePreview SignalR hub and turns its messages and connection
 * state into .NET events. RegisterForTokenAsync connects on demand and then invokes the hub. After
 * that, DesignerUpdateAvailable messages are raised as PreviewUpdateAvailable, and state changes,
 * reconnect attempts and completed reconnects are raised as ConnectionChanged. Connecting,
 * disconnecting and hub invocations each run inside a CriticalSection created for this instance.
 * Connection failures are caught and logged instead of thrown, and hub tracing is written to the
 * log service through the nested text writer.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.UI.Droid.SignalR
{
    [Service(typeof(ISignalRClient), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public sealed class SignalRClient : IDisposable, ISignalRClient
    {
        private readonly ILogService     logService;
        private readonly HubConnection   hubConnection;
        private readonly IHubProxy       hubProxy;
        private readonly ProxyHttpClient httpClient;
        /// <summary>
        /// Holds the handler for the hub's DesignerUpdateAvailable message and is replaced after
        /// each successful start.
        /// </summary>
        private IDisposable              designerUpdateSubscription;

        /// <summary>
        /// Also true while connecting or reconnecting, since only Disconnected counts as not
        /// connected; ConnectionChanged reports this value.
        /// </summary>
        private bool IsConnected => hubConnection.State != ConnectionState.Disconnected;

        public event EventHandler<Guid> PreviewUpdateAvailable;
        public event EventHandler<bool> ConnectionChanged;

        public SignalRClient(IAppConfiguration configuration, ILogService logService, IHttpHandlerFactory httpHandlerFactory)
        {
            this.logService = logService;

            hubConnection = new HubConnection(configuration.SignalREndpoint);
            hubProxy      = hubConnection.CreateHubProxy("LivePreview");
            hubConnection.StateChanged  += HubConnectionOnStateChanged;
            hubConnection.Reconnecting  += HubConnectionOnReconnecting;
            // Reconnected shares the Reconnecting handler, so both raise ConnectionChanged with
            // the current IsConnected value.
            hubConnection.Reconnected   += HubConnectionOnReconnecting;
            hubConnection.Error         += ex => logService.Warning("SignalR error: " + ex.Message);
            hubConnection.TraceLevel     = TraceLevels.All;
            hubConnection.TraceWriter    = new LogServiceTextWriter(logService);

            httpClient = new ProxyHttpClient(httpHandlerFactory);
        }

        private async Task<bool> ConnectAsync()
        {
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                logService.Info("Start Connecting");

                // An already connected hub returns true without restarting; any other state,
                // including Connecting, goes on to Start.
                if (hubConnection.State == ConnectionState.Connected)
                    return true;

                try
                {
                    // The transport is the ProxyHttpClient built from the injected handler factory
                    // in the constructor.
                    await hubConnection.Start(httpClient).ConfigureAwait(false);
                    // The handler is added after every successful start; any handler from an
                    // earlier start is removed first, so only one is ever registered.
                    designerUpdateSubscription?.Dispose();
                    designerUpdateSubscription = hubProxy.On<Guid>("DesignerUpdateAvailable", DesignerUpdateAvailable);
                    logService.Info("End Connecting");
                    return true;
                }
                catch (Exception ex)
                {
                    // A failed start is logged and reported as false, never thrown to the caller.
                    HandleConnectionException(ex);
                    return false;
                }
            }
        }

        public async Task DisconnectAsync()
        {
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                try
                {
                    // Stop waits up to five seconds, and any failure goes through the same logging
                    // handler without being rethrown.
                    hubConnection.Stop(TimeSpan.FromSeconds(5));

                    logService.Info("Disconnected");
                }
                catch (Exception ex)
                {
                    HandleConnectionException(ex);
                }
            }
        }

        public async Task<bool> RegisterForTokenAsync(Guid tokenId)
        {
            // ConnectAsync's critical section ends before this method takes its own for the
            // invocation, so another call can run between connecting and registering.
            if (!await ConnectAsync().ConfigureAwait(false))
                return false;

            try
            {
                using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
                {
                    await hubProxy.Invoke("RegisterForNotification", tokenId).ConfigureAwait(false);
                    logService.Info("RegisterForNotification");
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleConnectionException(ex);
                return false;
            }
        }

        public async Task UnregisterForTokenAsync(Guid tokenId)
        {
            // Does nothing while disconnected, unlike registration, which connects on demand.
            if (!IsConnected)
                return;

            try
            {
                using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
                    await hubProxy.Invoke("UnregisterForNotification", tokenId).ConfigureAwait(false);

                logService.Info("UnregisterForNotification");
            }
            catch (Exception ex)
            {
                HandleConnectionException(ex);
            }
        }

        private void HandleConnectionException(Exception ex)
        {
            // Only transport errors and missing manifest resources are logged, and any other
            // exception is dropped without a log entry.
            if (ex is HttpClientException || ex is System.Net.WebException)
            {
                logService.Info("Verbindung mit Backend fehlgeschlagen.");
            }

            if (ex is System.Resources.MissingManifestResourceException)
            {
                logService.Info("MissingManifestResourceException aufgetreten");
            }
        }

        private void DesignerUpdateAvailable(Guid tokenId)
            => PreviewUpdateAvailable?.Invoke(this, tokenId);

        private void HubConnectionOnReconnecting()
            => ConnectionChanged?.Invoke(this, IsConnected);

        private void HubConnectionOnStateChanged(StateChange stateChange)
            => ConnectionChanged?.Invoke(this, IsConnected);

        public void Dispose()
            => hubConnection.Dispose();

        /// <summary>
        /// Collects single characters from the SignalR tracer until a newline, then logs the
        /// collected text as one Info entry. Formatted WriteLine calls skip the buffer and are
        /// logged directly.
        /// </summary>
        public class LogServiceTextWriter : TextWriter
        {
            private readonly ILogService    logService;
            private readonly StringBuilder _buffer;

            public LogServiceTextWriter(ILogService logService)
            {
                this.logService = logService;
                _buffer         = new StringBuilder();
            }

            public override Encoding Encoding => Encoding.UTF8;

            public override void WriteLine(string format, params object[] arg)
                => logService.Info(string.Format(format, arg));

            public override void Write(char value)
            {
                lock (_buffer)
                {
                    // The newline itself is never appended; Flush logs the buffer and then clears
                    // it for the next line.
                    if (value == '\n')
                    {
                        Flush();
                        return;
                    }

                    _buffer.Append(value);
                }
            }

            public override void Flush()
            {
                logService.Info(_buffer.ToString());
                _buffer.Clear();
            }
        }
    }
}
