/*
 * Presents one SmapInfo as bindable properties: status flags, a logo path, a notification label,
 * and counts of open tasks and failed data records. Most properties read straight through the
 * current SmapInfo, which Update replaces with a newer snapshot for the same TokenId before
 * raising change notifications for every property and re-checking the delete command. The
 * failed-record count is loaded asynchronously on construction and again on each
 * RecordEntryCacheChangedMessage delivered on the main thread. Deleting only enqueues a
 * SmapUninstallJob on the shared job queue.
 */
using FluentResults;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.Queue;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(SmapInfoViewModel))]
    public class SmapInfoViewModel : BaseViewModel
    {
        private readonly Queue jobQueue;
        private readonly ISmapAssetService smapAssetService;

        private AsyncCommand deleteSmapCommand;

        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are weak by default; dropping
        /// the token would let the handler be collected and stop firing.
        /// </summary>
        private MvxSubscriptionToken recordChangedMsgToken;

        private SmapInfo smapInfo;

        private int failedDataRecordsCount;
        private readonly IRecordEntryService recordEntryService;

        public SmapInfoViewModel(
            SmapInfo smapInfo,
            ISmapAssetService smapAssetService,
            IMvxMessenger messenger,
            Queue jobQueue,
            IMvxNavigationService navigationService,
            IRecordEntryService recordEntryService) : base(navigationService)
        {
            if (smapInfo is null)
            {
                throw new ArgumentNullException(nameof(smapInfo));
            }

            if (smapAssetService is null)
            {
                throw new ArgumentNullException(nameof(smapAssetService));
            }

            if (messenger is null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            if (jobQueue is null)
            {
                throw new ArgumentNullException(nameof(jobQueue));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (recordEntryService is null)
            {
                throw new ArgumentNullException(nameof(recordEntryService));
            }

            this.smapInfo = smapInfo;
            this.smapAssetService = smapAssetService;
            this.jobQueue = jobQueue;
            this.recordEntryService = recordEntryService;

            // Every record cache change triggers a full recount for this TokenId, not an
            // incremental update.
            this.recordChangedMsgToken = messenger.SubscribeOnMainThread<RecordEntryCacheChangedMessage>(m =>
            {
                Async.Run(UpdateFailedRecordsCountAsync());
            });

            // Initial count, since no cache message may arrive for a while; until this finishes
            // the count stays 0, so HasFailedDataRecords reads false.
            Async.Run(UpdateFailedRecordsCountAsync());
        }

        /// <summary>
        /// A licence error hides failed records: with 3 failed records and a licence error this is
        /// false.
        /// </summary>
        [DependsOn(nameof(HasLicenceError))]
        [DependsOn(nameof(FailedDataRecordsCount))]
        public bool HasFailedDataRecords => FailedDataRecordsCount > 0 && !HasLicenceError;

        /// <summary>
        /// Priority is licence error, then failed records, then tasks: no licence error, 0 failed
        /// and 2 tasks gives true, while 1 failed record with 2 tasks gives false.
        /// </summary>
        [DependsOn(nameof(HasLicenceError))]
        [DependsOn(nameof(HasFailedDataRecords))]
        [DependsOn(nameof(TasksCount))]
        public bool ShowTaskNotification => !HasLicenceError && !HasFailedDataRecords && TasksCount > 0;

        public int FailedDataRecordsCount
        {
            get => failedDataRecordsCount;
            private set => SetProperty(ref this.failedDataRecordsCount, value);
        }

        public int TasksCount => smapInfo.OpenTasksCount;

        public string AppName => smapInfo.AppName ?? string.Empty;

        /// <summary>
        /// Null when there is no active token or no logo asset, so the view must handle a missing
        /// path.
        /// </summary>
        public string LogoPath => this.Token is { } && this.LogoAsset is { } ? smapAssetService.GetAssetPath(this.Token, this.LogoAsset) : null;

        public Model.SmapToken.TokenDescriptor Token => smapInfo.ActiveToken;

        private Model.Definition.JalrefenAsset LogoAsset => smapInfo.LogoAsset;

        public bool IsDeleted => smapInfo.IsDeleted;

        public bool IsInstallingSmap => smapInfo.IsInstallingSmap;

        /// <summary>
        /// Loading is reported only for an item with an active token and no error, even if
        /// smapInfo.IsLoading is true.
        /// </summary>
        public bool IsLoadingSmapUpdate => smapInfo.IsLoading && this.Token is { } && !smapInfo.HasError;

        public bool IsLoadingSmapUpdateAndIsNoPreview => IsLoadingSmapUpdate && !IsPreview;

        public bool IsReadyForInstallation => smapInfo.IsReadyToInstall;

        public bool IsInstallationPaused => smapInfo.IsInstallationPaused;

        public bool WasAlreadyOpenedByUser => smapInfo.WasAlreadyOpenedByUser;

        public bool HasPreviewLogo => this.IsPreview && !this.IsReadyForInstallation;

        public bool IsPreview => smapInfo.IsPreview;

        public bool IsUpdateAvailable => this.Token is { } && smapInfo.IsUpdateAvailable;

        public bool HasNotificationLabel => this.NotificationLabelInfo != null;

        public bool HasError => smapInfo.HasError;

        public bool HasLicenceError => smapInfo.HasLicenceError;

        public bool HasNoConnectionError => smapInfo.HasNoConnectionError;

        public bool HasClientOutDatedError => smapInfo.HasClientOutDatedError;

        /// <summary>
        /// Suppressed entirely when ready to install, deleted or under a licence error; otherwise
        /// "new" wins over "update available", and the update label is skipped for previews.
        /// Example: opened before, update available, not a preview gives the update label pair.
        /// </summary>
        private (string Label, string Identifier)? NotificationLabelInfo
        {
            get
            {
                if (this.IsReadyForInstallation || this.IsDeleted || this.HasLicenceError)
                {
                    return null;
                }

                if (!this.WasAlreadyOpenedByUser)
                {
                    return (AppResources.SmapInfo_Notification_New, AppResources.SmapInfo_Notification_New_Description);
                }

                if (this.IsUpdateAvailable && !this.IsPreview)
                {
                    return (AppResources.SmapInfo_Notification_UpdateAvailable, AppResources.SmapInfo_Notification_UpdateAvailable_Description);
                }

                return null;
            }
        }

        public string NotificationLabel => this.NotificationLabelInfo?.Label;

        public string NotificationLabelIdentifier => this.NotificationLabelInfo?.Identifier;

        public Guid TokenId => smapInfo.TokenId;

        /// <summary>
        /// Created on first access; it cannot execute while an installation is running, and Update
        /// re-raises CanExecuteChanged because IsInstallingSmap changes only when the snapshot is
        /// swapped.
        /// </summary>
        public AsyncCommand DeleteSmapCommand
        {
            get
            {
                return deleteSmapCommand ?? (deleteSmapCommand = new AsyncCommand(
                   async () => await DeleteSmapAsync(),
                   () => !IsInstallingSmap));
            }
        }

        [Localizable(false)]
        public void Update(SmapInfo info)
        {
            if (info is null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The view model keeps representing a single item, so the failed-record query and
            // TokenId stay consistent across updates.
            if (info.TokenId != TokenId)
            {
                throw new ArgumentException("token id must be the same");
            }

            this.smapInfo = info;

            // Properties hold no state of their own, so after the swap every binding has to be
            // told to re-read.
            this.RaiseAllPropertiesChanged();
            this.DeleteSmapCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// An already deleted item enqueues nothing; otherwise the returned task is the enqueue
        /// call.
        /// </summary>
        private Task DeleteSmapAsync() => this.IsDeleted
            ? Task.CompletedTask
            : this.jobQueue.AddJobAsync(new SmapUninstallJob(TokenId));

        /// <summary>
        /// Counts only entries that exist locally and that RecordFilter.IsFailed accepts; the
        /// setter raises change only when the number differs.
        /// </summary>
        private async Task UpdateFailedRecordsCountAsync()
        {
            var entries = await this.recordEntryService.GetLocalOnlyEntriesAsync(this.TokenId);
            this.FailedDataRecordsCount = entries.Count(RecordFilter.IsFailed);
        }

        /// <summary>
        /// Takes just the SmapInfo; the remaining constructor arguments must be supplied by
        /// whatever binds this delegate.
        /// </summary>
        public delegate SmapInfoViewModel Factory(SmapInfo smapInfo);
    }
}
