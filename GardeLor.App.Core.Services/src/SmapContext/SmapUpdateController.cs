/*
 * Watches one Smap for updates, licence errors and removal, reacting to SignalR preview notices
 * and messenger SmapInfoMessages. Init stores the SmapInfo that every handler reads and starts an
 * update check, plus a queue reset for preview Smaps. Preview notices for the current token
 * enqueue an SmapUpdateJob. Messages for the active token either run ProcessUpdateAsync, which
 * raises SmapUpdated once an update is initiated, or close the Smap view and show an alert.
 * Dispose detaches both subscriptions.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.Core.Shared.MvxPresentationHint;

namespace GardeLor.App.Core.Services.SmapContext
{
    [Service(typeof(ISmapUpdateController), ServiceBehaviour.NewInstance)]
    public class SmapUpdateController : IDisposable, ISmapUpdateController
    {
        private readonly IUserDialogs                userDialogs;
        private readonly ISmapLifecycleManager       smapLifecycleManager;
        private readonly ISmapInfoService            smapInfoService;
        private readonly QueueManager                queueManager;
        private readonly ISignalRClient              signalRClient;
        private readonly Queue.Scheduler.Queue       queue;
        /// <summary>
        /// Kept for the controller's lifetime because an MvvmCross messenger subscription lasts
        /// only while its token is referenced; Dispose disposes it to unsubscribe.
        /// </summary>
        private readonly MvxSubscriptionToken        smapInfoMsgToken;
        /// <summary>
        /// The only mutable state. Init sets it and every handler reads it, so it stays null until
        /// Init runs.
        /// </summary>
        private          SmapInfo                    smapInfo;
        private readonly IMvxNavigationService       navigationService;

        public SmapUpdateController
        (  IUserDialogs           userDialogs,
           ISmapLifecycleManager  smapLifecycleManager,
           ISmapInfoService       smapInfoService,
           QueueManager           queueManager,
           ISignalRClient         signalRClient,
           Queue.Scheduler.Queue          queue,
           IMvxNavigationService  navigationService,
           IMvxMessenger          messenger
        )
        {
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (smapLifecycleManager == null) throw new ArgumentNullException(nameof(smapLifecycleManager));
            if (smapInfoService == null) throw new ArgumentNullException(nameof(smapInfoService));
            if (queueManager == null) throw new ArgumentNullException(nameof(queueManager));
            if (signalRClient == null) throw new ArgumentNullException(nameof(signalRClient));
            if (queue == null) throw new ArgumentNullException(nameof(queue));
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (messenger == null) throw new ArgumentNullException(nameof(messenger));

            this.userDialogs = userDialogs;
            this.smapLifecycleManager = smapLifecycleManager;
            this.smapInfoService = smapInfoService;
            this.queueManager = queueManager;
            this.signalRClient = signalRClient;
            this.queue = queue;
            this.navigationService = navigationService;

            // Both subscriptions start here, before Init, so events can arrive while smapInfo is
            // still null; the handlers guard against that.
            this.signalRClient.PreviewUpdateAvailable += SignalRClientOnPreviewUpdateAvailable;
            // The messenger callback is synchronous, so the handler's task is handed to Async.Run
            // instead of being awaited.
            smapInfoMsgToken = messenger.Subscribe<SmapInfoMessage>(msg => Async.Run(SmapInfoMsgReceivedAsync(msg)));
        }

        /// <summary>
        /// Raised by OnSmapUpdated only after the lifecycle manager reports that an update was
        /// initiated.
        /// </summary>
        public event EventHandler SmapUpdated;

        /// <summary>
        /// Null when Init has not run or when the info has no active token.
        /// </summary>
        private TokenDescriptor SmapToken => smapInfo?.ActiveToken;

        /// <inheritdoc />
        public async Task ProcessUpdateAsync()
        {
            // This does nothing until Init has supplied info and an update is flagged. A false
            // result from ExecuteUpdateAsync also ends without raising SmapUpdated.
            if (smapInfo == null) return;
            if (!smapInfo.IsUpdateAvailable) return;

            // Because of ConfigureAwait(false), SmapUpdated subscribers may be called away from
            // the caller's synchronization context.
            var initiated = await this.smapLifecycleManager.ExecuteUpdateAsync(smapInfo.TokenId).ConfigureAwait(false);
            if (!initiated) return;

            this.OnSmapUpdated();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Unregisters the SignalR handler and disposes the messenger token; SuppressFinalize
            // follows because cleanup is already done.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public void Init(SmapInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            // Stored before InitAsync starts so that ProcessUpdateAsync sees it. Init returns
            // without waiting for that work.
            smapInfo = info;

            Async.Run(InitAsync());
        }

        /// <summary>
        /// Extracted method for awaiting in a synchronous method.
        /// </summary>
        /// <returns>Task</returns>
        private async Task InitAsync()
        {
            // Process updates
            await ProcessUpdateAsync().ConfigureAwait(false);
            // For preview Smaps the queue is reset after the update check, whether or not an
            // update was available or initiated.
            if (smapInfo?.IsPreview == true)
            {
                // Reset queue to demand new Smap definition
                await queueManager.ResetQueueAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Notifies about an available Preview update. (assigned to <see cref="ISignalRClient.PreviewUpdateAvailable"/>)
        /// </summary>
        /// <param name="sender">Event sender - equal to <see cref="signalRClient"/>.</param>
        /// <param name="tokenId">Id of the token</param>
        private void SignalRClientOnPreviewUpdateAvailable(object sender, Guid tokenId)
        {
            // Ignores notices for other tokens; with no info yet, the null comparison also returns
            // here.
            if (this.smapInfo?.TokenId != tokenId) return;

            // Notify the queue
            Async.Run(this.queue.AddJobAsync(new Model.Jobs.SmapUpdateJob(tokenId)));
        }

        private async Task SmapInfoMsgReceivedAsync(SmapInfoMessage smapInfoMessage)
        {
            // The handler stops when there is no active token or when the message id differs from
            // the active token's id.
            if (SmapToken == null)
                return;

            if (smapInfoMessage.SmapInfoId != SmapToken?.TokenId)
                return;

            // Loaded before the switch for every change type and may be null. The error case
            // checks for that, and the removal case passes the name on through null-conditionals.
            var info = await smapInfoService.GetAsync(smapInfoMessage.SmapInfoId).ConfigureAwait(false);
            switch (smapInfoMessage.SmapInfoChange)
            {
                case SmapInfoMessage.SmapInfoChangeEnum.UpdateAvailable:
                    await ProcessUpdateAsync().ConfigureAwait(false);

                    break;
                case SmapInfoMessage.SmapInfoChangeEnum.ErrorOccured:
                    // A licence error closes the Smap and alerts only when the active token has a
                    // name; otherwise nothing happens.
                    if (info != null && info.HasLicenceError)
                    {
                        var tokenToRemove = info.ActiveToken;
                        if (tokenToRemove?.Name != null)
                        {
                            // The Smap view is closed first, and then the alert is shown without
                            // being awaited.
                            await navigationService
                                .ChangePresentation(new CloseSmapPresentationHint())
                                .ConfigureAwait(false);

                            userDialogs.Alert(
                                AppResources.Dialog_Smap_LicenseRevoked_Text.FormatWith(
                                    info.ActiveToken.Name),
                                AppResources.Dialog_Smap_LicenseRevoked_Title,
                                AppResources.Dialog_Smap_LicenseRevoked_Button_Ok);
                        }
                    }

                    break;
                // Removed and Deleted share one path. The token name used in the message may be
                // null when no info was found.
                case SmapInfoMessage.SmapInfoChangeEnum.Removed:
                case SmapInfoMessage.SmapInfoChangeEnum.Deleted:
                    await navigationService
                        .ChangePresentation(new CloseSmapPresentationHint())
                        .ConfigureAwait(false);

                    userDialogs.Alert(
                        AppResources.Dialog_SmapDeleted.FormatWith(info?.ActiveToken?.Name));
                    break;
            }
        }
        /// <summary>
        /// Performs the actual disposal of the object
        /// </summary>
        /// <param name="disposing">
        /// true if the call comes from the <see cref="IDisposable.Dispose"/> method
        /// false if it comes from the destructor.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the Dispose path releases anything; a call with false returns immediately.
            if (!disposing) return;
            this.signalRClient.PreviewUpdateAvailable -= SignalRClientOnPreviewUpdateAvailable;
            this.smapInfoMsgToken.Dispose();
        }

        protected virtual void OnSmapUpdated()
        {
            // The null-conditional reads the delegate once, so an unsubscribe racing with this
            // call cannot cause a null invocation.
            this.SmapUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
