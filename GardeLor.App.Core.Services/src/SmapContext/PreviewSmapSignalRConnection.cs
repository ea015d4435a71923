using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Services.SmapContext
{
    using Queue = GardeLor.App.Core.Services.Queue.Scheduler.Queue;

    /// <summary>
    /// Follows the designer's changes to a preview form: registers for the token's preview
    /// notifications and queues an update of the form whenever a new version is announced. For a
    /// released (non-designer) token it stays disconnected and does nothing.
    /// </summary>
    [Service(typeof(IPreviewSmapSignalRConnection))]
    public class PreviewSmapSignalRConnection : MvxNotifyPropertyChanged, IPreviewSmapSignalRConnection
    {
        private readonly TokenDescriptor token;
        private readonly ISignalRClient signalRClient;
        private readonly Lazy<Queue> queue;
        private readonly ILogService logService;
        private bool isConnected;
        private bool isDisposed;

        public PreviewSmapSignalRConnection(
            TokenDescriptor token,
            ISignalRClient signalRClient,
            Lazy<Queue> queue,
            ILogService logService)
        {
            this.token = token ?? throw new ArgumentNullException(nameof(token));
            this.signalRClient = signalRClient ?? throw new ArgumentNullException(nameof(signalRClient));
            this.queue = queue ?? throw new ArgumentNullException(nameof(queue));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));

            if (!token.IsDesignerToken)
            {
                return;
            }

            signalRClient.ConnectionChanged += OnConnectionChanged;
            signalRClient.PreviewUpdateAvailable += OnPreviewUpdateAvailable;
            Async.Run(ConnectAsync());
        }

        public bool IsConnected
        {
            get => isConnected;
            private set => SetProperty(ref isConnected, value);
        }

        public Task ReConnectAsync()
            => token.IsDesignerToken && !isDisposed ? ConnectAsync() : Task.CompletedTask;

        public async Task DisconnectAsync()
        {
            if (!token.IsDesignerToken)
            {
                return;
            }

            try
            {
                await signalRClient.UnregisterForTokenAsync(token.TokenId).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                logService.Error(e);
            }
            finally
            {
                IsConnected = false;
            }
        }

        /// <summary>
        /// The connection counts as up only when the registration for the token succeeded.
        /// </summary>
        private async Task ConnectAsync()
        {
            try
            {
                IsConnected = await signalRClient.RegisterForTokenAsync(token.TokenId).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                logService.Error(e);
                IsConnected = false;
            }
        }

        /// <summary>
        /// A lost connection also loses the registration; a restored connection is followed by a
        /// new registration, which sets the state again.
        /// </summary>
        private void OnConnectionChanged(object sender, bool connected)
        {
            if (!connected)
            {
                IsConnected = false;
            }
        }

        /// <summary>
        /// Announcements for other tokens are ignored; the update itself runs in the job queue
        /// like any other form update.
        /// </summary>
        private void OnPreviewUpdateAvailable(object sender, Guid tokenId)
        {
            if (tokenId != token.TokenId)
            {
                return;
            }

            Async.Run(queue.Value.AddJobAsync(new SmapUpdateJob(tokenId)));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || isDisposed)
            {
                return;
            }

            isDisposed = true;
            if (!token.IsDesignerToken)
            {
                return;
            }

            signalRClient.ConnectionChanged -= OnConnectionChanged;
            signalRClient.PreviewUpdateAvailable -= OnPreviewUpdateAvailable;
            Async.Run(DisconnectAsync());
        }

        public delegate IPreviewSmapSignalRConnection Factory(TokenDescriptor token);
    }
}
