using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Platform.EventArgs;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared.Messages;
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Services.DataRecords
{
    /// <summary>
    /// The record entries of one token. Local entries come from the records stored on the device
    /// (every stored version of the form) and follow each record change; server entries come from
    /// the backend's record list of the token. A server record that is also stored on the device is
    /// shown once, as its local entry.
    /// </summary>
    [Service(typeof(IRecordEntryCache))]
    public class RecordEntryCache : IRecordEntryCache
    {
        private readonly Guid tokenId;
        private readonly IDataRecordService dataRecordService;
        private readonly ITransferManager transferManager;
        private readonly ISmapInfoService smapInfoService;
        private readonly ISmapPackageRepo smapPackageRepo;
        private readonly IRuntimeInitializer runtimeInitializer;
        private readonly IMvxMessenger messenger;
        private readonly ILogService logService;

        /// <summary>
        /// Guards both dictionaries; it is held only for in-memory work, never across an await.
        /// </summary>
        private readonly object entriesLock = new object();
        /// <summary>
        /// Serialises loads and refreshes, so two refreshes cannot interleave their results.
        /// </summary>
        private readonly object refreshHandle = new object();

        /// <summary>
        /// Keyed by local record id. Records marked as deleted are kept here (so their server copy
        /// is not shown either) but are not listed.
        /// </summary>
        private readonly Dictionary<Guid, LocalEntry> localEntries = new Dictionary<Guid, LocalEntry>();
        /// <summary>
        /// Keyed by server record id; holds every record of the last server list.
        /// </summary>
        private readonly Dictionary<Guid, ServerRecordEntry> serverEntries = new Dictionary<Guid, ServerRecordEntry>();

        private bool isLocalLoaded;
        private bool isCacheInitialized;
        private bool isUpdatingFromServer;

        public RecordEntryCache(
            Guid tokenId,
            IDataRecordService dataRecordService,
            ITransferManager transferManager,
            ISmapInfoService smapInfoService,
            ISmapPackageRepo smapPackageRepo,
            IRuntimeInitializer runtimeInitializer,
            IMvxMessenger messenger,
            ILogService logService)
        {
            this.tokenId = tokenId;
            this.dataRecordService = dataRecordService ?? throw new ArgumentNullException(nameof(dataRecordService));
            this.transferManager = transferManager ?? throw new ArgumentNullException(nameof(transferManager));
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.smapPackageRepo = smapPackageRepo ?? throw new ArgumentNullException(nameof(smapPackageRepo));
            this.runtimeInitializer = runtimeInitializer ?? throw new ArgumentNullException(nameof(runtimeInitializer));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));

            this.dataRecordService.RecordChanged += OnRecordChangedAsync;
        }

        public bool IsCacheInitialized => isCacheInitialized;

        public bool IsUpdatingFromServer => isUpdatingFromServer;

        public async Task<IReadOnlyList<IDataRecordEntry>> GetAllEntriesFromCacheAsync()
        {
            await EnsureLocalEntriesLoadedAsync().ConfigureAwait(false);

            lock (entriesLock)
            {
                var knownServerIds = new HashSet<Guid>(localEntries.Values
                    .Where(local => local.Header.ServerRecordId.HasValue)
                    .Select(local => local.Header.ServerRecordId.Value));

                return localEntries.Values
                    .Where(local => !local.Header.IsDeleted)
                    .Select(local => (IDataRecordEntry)local.Entry)
                    .Concat(serverEntries.Values.Where(server => !knownServerIds.Contains(server.ServerRecordId.Value)))
                    .ToList();
            }
        }

        public async Task<ILocalRecordEntry> GetLocalOnlyEntryAsync(Guid localRecordId)
        {
            await EnsureLocalEntriesLoadedAsync().ConfigureAwait(false);

            lock (entriesLock)
            {
                return localEntries.TryGetValue(localRecordId, out var local) && !local.Header.IsDeleted
                    ? local.Entry
                    : null;
            }
        }

        public async Task<IReadOnlyList<ILocalRecordEntry>> GetAllLocalOnlyEntriesAsync()
        {
            await EnsureLocalEntriesLoadedAsync().ConfigureAwait(false);

            lock (entriesLock)
            {
                return localEntries.Values
                    .Where(local => !local.Header.IsDeleted)
                    .Select(local => (ILocalRecordEntry)local.Entry)
                    .ToList();
            }
        }

        /// <summary>
        /// Reloads the local entries, then fetches the server list. A failed server call keeps the
        /// server entries of the last successful one. Listeners get the sync state around the
        /// server call and one cache change message (without record id) at the end.
        /// </summary>
        public async Task RefreshCachesAsync()
        {
            using (await CriticalSection.CreateAsync(refreshHandle).ConfigureAwait(false))
            {
                await LoadLocalEntriesAsync().ConfigureAwait(false);

                isUpdatingFromServer = true;
                messenger.Publish(new RecordEntryCacheSyncStateChangedMessage(this, tokenId, RecordEntryCacheSyncStateChangedMessage.SyncStateEnum.Syncing));
                try
                {
                    await LoadServerEntriesAsync().ConfigureAwait(false);
                }
                finally
                {
                    isUpdatingFromServer = false;
                    isCacheInitialized = true;
                    messenger.Publish(new RecordEntryCacheSyncStateChangedMessage(this, tokenId, RecordEntryCacheSyncStateChangedMessage.SyncStateEnum.NotSyncing));
                }
            }

            await UpdateLocalTaskCountsAsync().ConfigureAwait(false);
            messenger.Publish(new RecordEntryCacheChangedMessage(this, tokenId));
        }

        private async Task EnsureLocalEntriesLoadedAsync()
        {
            if (isLocalLoaded)
            {
                return;
            }

            using (await CriticalSection.CreateAsync(refreshHandle).ConfigureAwait(false))
            {
                // Another caller may have loaded them while this one waited.
                if (!isLocalLoaded)
                {
                    await LoadLocalEntriesAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task LoadLocalEntriesAsync()
        {
            var runtimeId = await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
            var loaded = new Dictionary<Guid, LocalEntry>();

            foreach (var versionToken in await GetVersionTokensAsync().ConfigureAwait(false))
            {
                foreach (var recordId in dataRecordService.GetRecordIdsForVersion(versionToken))
                {
                    try
                    {
                        var header = await dataRecordService.GetHeaderAsync(versionToken, recordId).ConfigureAwait(false);
                        if (header != null)
                        {
                            loaded[recordId] = new LocalEntry(new LocalRecordEntry(recordId, versionToken, header, runtimeId), header);
                        }
                    }
                    catch (BaseJalrefenException e)
                    {
                        // One unreadable record must not hide the others.
                        logService.Error(e);
                    }
                }
            }

            lock (entriesLock)
            {
                // Existing entry objects are kept and updated, so view models holding them follow
                // the change.
                foreach (var recordId in localEntries.Keys.Where(id => !loaded.ContainsKey(id)).ToList())
                {
                    localEntries.Remove(recordId);
                }

                foreach (var pair in loaded)
                {
                    if (localEntries.TryGetValue(pair.Key, out var existing))
                    {
                        existing.Entry.Update(pair.Value.Header);
                        localEntries[pair.Key] = new LocalEntry(existing.Entry, pair.Value.Header);
                    }
                    else
                    {
                        localEntries.Add(pair.Key, pair.Value);
                    }
                }

                isLocalLoaded = true;
            }
        }

        private async Task LoadServerEntriesAsync()
        {
            List<ServerDataRecordState> serverStates;
            try
            {
                serverStates = await transferManager.GetDataRecordsForTokenIdAsync(tokenId).ConfigureAwait(false);
            }
            catch (BaseJalrefenException e)
            {
                logService.Warning($"Server records of token {tokenId} could not be loaded: {e.Message}");
                return;
            }

            var runtimeId = await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
            lock (entriesLock)
            {
                var serverIds = new HashSet<Guid>(serverStates.Select(state => state.RecordId));
                foreach (var recordId in serverEntries.Keys.Where(id => !serverIds.Contains(id)).ToList())
                {
                    serverEntries.Remove(recordId);
                }

                foreach (var serverState in serverStates)
                {
                    if (serverEntries.TryGetValue(serverState.RecordId, out var existing))
                    {
                        existing.Update(serverState);
                    }
                    else
                    {
                        serverEntries.Add(serverState.RecordId, new ServerRecordEntry(serverState, tokenId, runtimeId));
                    }
                }
            }
        }

        /// <summary>
        /// Records are stored per form version, so every version folder of the token is read. The
        /// installed version is used with its full token.
        /// </summary>
        private async Task<IReadOnlyList<TokenDescriptor>> GetVersionTokensAsync()
        {
            var smapInfo = await smapInfoService.GetAsync(tokenId).ConfigureAwait(false);
            if (smapInfo == null || smapInfo.IsPreview)
            {
                // Preview records are never stored on the device.
                return Array.Empty<TokenDescriptor>();
            }

            var activeToken = smapInfo.ActiveToken;
            return smapPackageRepo.GetAllVersionTokensInFolder(tokenId)
                .Select(versionToken => activeToken != null && activeToken.Match(versionToken) ? activeToken : versionToken)
                .ToList();
        }

        /// <summary>
        /// Keeps the local entry of a changed record in step; a record without header was deleted
        /// from the device. Runs inside the record service's critical section, so it must not call
        /// back into that service.
        /// </summary>
        private async Task OnRecordChangedAsync(RecordChangedEventArg arg)
        {
            if (arg.SmapToken.TokenId != tokenId || arg.SmapToken.IsDesignerToken)
            {
                return;
            }

            if (isLocalLoaded)
            {
                var runtimeId = arg.RecordHeader == null
                    ? Guid.Empty
                    : await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);

                lock (entriesLock)
                {
                    if (arg.RecordHeader == null)
                    {
                        localEntries.Remove(arg.RecordId);
                    }
                    else if (localEntries.TryGetValue(arg.RecordId, out var existing))
                    {
                        existing.Entry.Update(arg.RecordHeader);
                        localEntries[arg.RecordId] = new LocalEntry(existing.Entry, arg.RecordHeader);
                    }
                    else
                    {
                        localEntries.Add(arg.RecordId, new LocalEntry(
                            new LocalRecordEntry(arg.RecordId, arg.SmapToken, arg.RecordHeader, runtimeId),
                            arg.RecordHeader));
                    }
                }

                await UpdateLocalTaskCountsAsync().ConfigureAwait(false);
            }

            messenger.Publish(new RecordEntryCacheChangedMessage(this, tokenId, arg.RecordId));
        }

        /// <summary>
        /// The task counters of the smap info follow the local task entries; the open ones are those
        /// the task list shows.
        /// </summary>
        private async Task UpdateLocalTaskCountsAsync()
        {
            List<ILocalRecordEntry> tasks;
            lock (entriesLock)
            {
                tasks = localEntries.Values
                    .Where(local => !local.Header.IsDeleted && local.Entry.IsTask)
                    .Select(local => (ILocalRecordEntry)local.Entry)
                    .ToList();
            }

            await smapInfoService.SetLocalTasksCountAsync(tokenId, tasks.Count).ConfigureAwait(false);
            await smapInfoService.SetOpenLocalTasksCountAsync(tokenId, tasks.Count(RecordFilter.IsTask)).ConfigureAwait(false);
        }

        private sealed class LocalEntry
        {
            public LocalEntry(LocalRecordEntry entry, DataRecordHeader header)
            {
                Entry = entry;
                Header = header;
            }

            public LocalRecordEntry Entry { get; }

            public DataRecordHeader Header { get; }
        }

        public delegate IRecordEntryCache Factory(Guid tokenId);
    }
}
