/*
 * Adds backend syncing to the record list view model. Prepare reads whether the cache for the
 * token is already updating from the backend. Once the base class has loaded local records, the
 * service is asked to refresh the caches for that token. A main-thread messenger subscription
 * keeps IsLoadingRoamingRecords in step with sync-state messages, so the flag is true only while
 * the latest message reports Syncing.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public abstract class AbstractServerSmapRecordsViewModel<TRecordItemViewModel> :
        AbstractSmapRecordsViewModel<TRecordItemViewModel>
        where TRecordItemViewModel : IRecordItemViewModel
    {
        private bool isLoadingRoamingRecords;

        /// <summary>
        /// The token is stored in a field because MvvmCross messenger subscriptions are weakly held
        /// by default, so dropping the token would let the subscription be collected.
        /// </summary>
        private MvxSubscriptionToken recordEntryCacheSyncStateChangedMessageToken;

        protected AbstractServerSmapRecordsViewModel(
            IMvxNavigationService navigationService,
            IRecordEntryService recordEntryService,
            Func<IDataRecordEntry, TRecordItemViewModel> recordEntryFactory,
            IMvxMessenger messenger) : base(navigationService, recordEntryService, recordEntryFactory, messenger)
        {
            recordEntryCacheSyncStateChangedMessageToken =
                messenger.SubscribeOnMainThread<RecordEntryCacheSyncStateChangedMessage>(msg =>
                {
                    SyncStateChangedHandler(msg);
                });
        }

        public bool IsLoadingRoamingRecords
        {
            get => isLoadingRoamingRecords;
            set => SetProperty(ref isLoadingRoamingRecords, value);
        }

        public override void Prepare(NavigationObjects.SmapNavigationObject navigationObject)
        {
            base.Prepare(navigationObject);

            if (SmapTokenId is null) //prevent crash if TokenId is null
                return;

            // The starting value is read from the service because a sync already running may have
            // sent its Syncing message before this instance subscribed.
            IsLoadingRoamingRecords = recordEntryService.IsCacheUpdatingFromBackend(SmapTokenId.Value);
        }

        protected override async Task InitializeAfterLocalRecordsLoadedAsync()
        {
            await base.InitializeAfterLocalRecordsLoadedAsync();

            if (SmapTokenId is null) //prevent crash if TokenId is null
                return;

            // This runs only after the base class has filled Records, so local or cached entries
            // are listed before the backend refresh starts.
            await recordEntryService.RefreshCachesAsync(SmapTokenId.Value);
        }

        #region EventHandler

        /// <summary>
        /// Every state other than Syncing clears the flag.
        /// </summary>
        private void SyncStateChangedHandler(RecordEntryCacheSyncStateChangedMessage msg)
            => IsLoadingRoamingRecords =
                msg.SyncState == RecordEntryCacheSyncStateChangedMessage.SyncStateEnum.Syncing;

        #endregion EventHandler
    }
}
