/*
 * Offers the same operations and flags as IRecordEntryCache, but takes a token id in every call.
 * This means entries, local-only entries, refreshes and cache state are each looked up for one
 * token.
 */
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.DataRecords
{
    public interface IRecordEntryService
    {
        Task<IReadOnlyList<IDataRecordEntry>> GetEntriesFromCacheAsync(Guid tokenId);
        Task<ILocalRecordEntry> GetLocalOnlyEntryAsync(Guid tokenId, Guid localRecordId);
        Task<IReadOnlyList<ILocalRecordEntry>> GetLocalOnlyEntriesAsync(Guid tokenId);

        Task RefreshCachesAsync(Guid tokenId);

        bool IsCacheInitialized(Guid tokenId);
        bool IsCacheUpdatingFromBackend(Guid tokenId);
    }
}
