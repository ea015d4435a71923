/*
 * Keeps an observable, filtered list of record item view models for one token, sorted descending
 * by SelectKeyForSort. Prepare stores the token id, or closes the view when it is missing or
 * empty. Initialize fills Records from the cache once it is initialized, and otherwise from
 * local-only entries, then calls the InitializeAfterLocalRecordsLoadedAsync hook. After that,
 * cache-changed messages for the same token either reconcile every entry from the cache or update
 * a single record, inserting, updating or removing rows in place. Subclasses supply the filter and
 * the header, and they can replace the sort key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public abstract class AbstractSmapRecordsViewModel<TRecordItemViewModel> : BaseViewModel<NavigationObjects.SmapNavigationObject>,
        IContainsDependOnCollection, IHaveSmapMenuViewModel
        where TRecordItemViewModel : IRecordItemViewModel
    {
        protected readonly IRecordEntryService recordEntryService;

        /// <summary>
        /// Guards Records during the initial fill, the per-record updates and the removal pass, and
        /// is also the object of the message handler's critical section.
        /// </summary>
        private readonly object recordsLock = new object();

        private readonly Func<IDataRecordEntry, TRecordItemViewModel> recordEntryFactory;

        private AsyncCommand<TRecordItemViewModel> interactWithRecordEntryCommand;

        private AsyncCommand reloadEntriesCommand;

        private readonly MvxSubscriptionToken recordEntryCacheChangedMessageToken;

        public MvxObservableCollection<TRecordItemViewModel> Records { get; } = new MvxObservableCollection<TRecordItemViewModel>();

        protected AbstractSmapRecordsViewModel(IMvxNavigationService navigationService, IRecordEntryService recordEntryService,
            Func<IDataRecordEntry, TRecordItemViewModel> recordEntryFactory, IMvxMessenger messenger) : base(navigationService)
        {
            this.recordEntryService = recordEntryService;
            this.recordEntryFactory = recordEntryFactory;
            DependOnCollectionAdapter = new DependOnCollectionAdapter(this);

            // Each cache-changed message starts UpdateRecordsFromMsgAsync through Async.Run, so
            // the subscription callback itself does not await the update.
            recordEntryCacheChangedMessageToken = messenger.SubscribeOnMainThread<RecordEntryCacheChangedMessage>(msg => Async.Run(UpdateRecordsFromMsgAsync(msg)));
        }

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        public Guid? SmapTokenId { get; set; }


        public string ReloadEntriesText => AppResources.SmapRecords_ReloadEntries_Text;

        /// <summary>
        /// It is marked as depending on Records so that the property-change interceptor can raise
        /// it together with Records.
        /// </summary>
        [DependsOn(nameof(Records))]
        public bool IsRecordsEmpty => Records.Count == 0;

        /// <summary>
        /// The command is created lazily on first access and then reused, so bindings always get
        /// the same instance.
        /// </summary>
        public AsyncCommand<TRecordItemViewModel> InteractWithRecordEntryCommand =>
            interactWithRecordEntryCommand ?? (interactWithRecordEntryCommand =
                new AsyncCommand<TRecordItemViewModel>(InteractWithRecordEntryAsync));

        /// <summary>
        /// Without a token id the command completes without refreshing anything.
        /// </summary>
        public AsyncCommand ReloadEntriesCommand => reloadEntriesCommand
                                                    ?? (reloadEntriesCommand = new AsyncCommand(async () =>
                                                    {
                                                        if (SmapTokenId is not null)
                                                        {
                                                            await recordEntryService.RefreshCachesAsync(SmapTokenId.Value);
                                                        }
                                                    }));

        public abstract string Header { get; }

        public override void Prepare(NavigationObjects.SmapNavigationObject navigationObject)
        {
            // A null object or a Guid.Empty token leaves SmapTokenId null, so each later step that
            // checks it does nothing.
            if (navigationObject is null || navigationObject.TokenId == Guid.Empty)
            {
                CloseView();
                return;
            }

            SmapTokenId = navigationObject.TokenId;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await InitializeLocalRecordsAsync();
        }

        private async Task InitializeLocalRecordsAsync()
        {
            if (SmapTokenId is null) //prevent crash if TokenId is null
                return;

            IReadOnlyList<IDataRecordEntry> recordEntries;
            var smapTokenId = SmapTokenId.Value;
            // The full cache is used once it is initialized; until then only the locally stored
            // entries are shown.
            if (recordEntryService.IsCacheInitialized(smapTokenId))
            {
                recordEntries = await recordEntryService.GetEntriesFromCacheAsync(smapTokenId);
            }
            else
            {
                recordEntries = await recordEntryService.GetLocalOnlyEntriesAsync(smapTokenId);
            }

            // Entries are filtered first, then wrapped and sorted descending. For example, keys
            // 10:00, null and 12:00 end up as 12:00, 10:00, null, because the default comparer
            // ranks null lowest.
            var viewModels = recordEntries.Where(CheckWithFilterCriteria).Select(recordEntryFactory.Invoke)
                .OrderByDescending(SelectKeyForSort);

            lock (recordsLock)
            {
                Records.ReplaceWith(viewModels);
            }

            // This is called after the lock is released, so the hook sees the fully populated
            // list.
            await InitializeAfterLocalRecordsLoadedAsync();
        }

        protected abstract bool CheckWithFilterCriteria(IDataRecordEntry e);

        /// <summary>
        /// By default the newest CreatedDate comes first, and UpdateRecord inserts new rows using
        /// the same key.
        /// </summary>
        protected virtual Instant? SelectKeyForSort(TRecordItemViewModel recordItemViewModel) =>
            recordItemViewModel.CreatedDate;

        protected virtual Task InitializeAfterLocalRecordsLoadedAsync() => Task.CompletedTask;

        private async Task LoadAllRecordsAsync()
        {
            if (SmapTokenId is null) //prevent crash if TokenId is null
                return;

            // Each cached entry is upserted under its local id, falling back to its server id when
            // it has none. Entries that fail the filter are removed or skipped by UpdateRecord.
            var recordEntries = await recordEntryService.GetEntriesFromCacheAsync(SmapTokenId.Value);
            foreach (var recordEntry in recordEntries)
            {
                UpdateRecord(recordEntry.LocalRecordId ?? recordEntry.ServerRecordId, recordEntry);
            }

            lock (recordsLock)
            {
                // Removes rows whose entry is no longer in the cache, matching on either id. Null
                // or empty ids never count as a match.
                foreach (var record in Records
                    .Where(r => !recordEntries.Any(re => (re.LocalRecordId != null && re.LocalRecordId == r.LocalRecordId) ||
                                                         (re.ServerRecordId != default && re.ServerRecordId == r.ServerRecordId))).ToList())
                {
                    if (record != null)
                        Records.Remove(record);
                }
            }
        }

        private async Task UpdateRecordsFromMsgAsync(RecordEntryCacheChangedMessage msg)
        {
            ILocalRecordEntry noLongerLocalEntry;

            using (await CriticalSection.CreateAsync(recordsLock))
            {
                var tokenId = msg.SmapTokenId;
                // Messages for any other token are ignored.
                if (SmapTokenId != tokenId)
                    return;

                // A message without a record id is treated as a change to the whole cache, so
                // every record is reconciled.
                if (msg.RecordId is null)
                {
                    await LoadAllRecordsAsync();
                    return;
                }

                // A null result from the local-only lookup makes UpdateRecord remove the row, and
                // it also triggers the cache refresh below.
                noLongerLocalEntry =
                    await recordEntryService.GetLocalOnlyEntryAsync(msg.SmapTokenId, msg.RecordId.Value);

                UpdateRecord(msg.RecordId, noLongerLocalEntry);
            }

            // The refresh runs after the critical section has ended, so recordsLock is not held
            // while it runs.
            if (noLongerLocalEntry is null && SmapTokenId is not null)
            {
                await recordEntryService.RefreshCachesAsync(msg.SmapTokenId);
            }
        }

        private void UpdateRecord(Guid? recordId, IDataRecordEntry updatedEntry)
        {
            lock (recordsLock)
            {
                // An entry that the filter rejects is treated like a deleted one, so a record
                // edited out of the filter disappears from the list.
                if (!CheckWithFilterCriteria(updatedEntry))
                    updatedEntry = default;

                // Rows match on either id. SingleOrDefault throws if two rows match, so Records
                // must hold at most one row per id.
                var recordVm = Records.SingleOrDefault(vm =>
                    (vm.LocalRecordId != null && vm.LocalRecordId == recordId) ||
                    vm.ServerRecordId != default && vm.ServerRecordId == recordId);

                if (updatedEntry == null)
                {
                    if (recordVm != null)
                        Records.Remove(recordVm);

                    return;
                }

                if (recordVm != null)
                {
                    recordVm.Update(updatedEntry);
                    return;
                }

                var addRecordVm = recordEntryFactory.Invoke(updatedEntry);
                // A linear scan stops at the first row with a smaller key, which keeps the order
                // descending. For example, with keys 12, 10 and 8, a new key of 9 is inserted at
                // index 2. Equal keys go after the existing rows, and a null new key never
                // compares greater, so it goes to the end.
                var insertIdx = 0;
                foreach (var record in Records)
                {
                    if (SelectKeyForSort(addRecordVm) > SelectKeyForSort(record))
                        break;

                    insertIdx++;
                }

                Records.Insert(insertIdx, addRecordVm);
            }
        }

        private Task InteractWithRecordEntryAsync(TRecordItemViewModel recordEntryViewModel) =>
            recordEntryViewModel.InteractAsync();

        #region Menu

        /// <summary>
        /// Opens the menu for the same token. Without a token id no navigation happens.
        /// </summary>
        public Task InitializeMenuAsync()
        {
            if (SmapTokenId is null)
                return Task.CompletedTask;

            var navigationObject = new NavigationObjects.SmapNavigationObject()
            {
                TokenId = SmapTokenId.Value
            };


            return NavigationService.Navigate<SmapMenuViewModel, NavigationObjects.SmapNavigationObject>(
                navigationObject);
        }

        #endregion
    }
}
