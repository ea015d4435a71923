/*
 * Caches data record entries and serves either all cached entries or only the local ones. It also
 * offers a refresh call and flags that show whether the cache is initialized or is updating from
 * the server.
 */
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.DataRecords
{
    public interface IRecordEntryCache
    {
        Task<IReadOnlyList<IDataRecordEntry>> GetAllEntriesFromCacheAsync();
        Task<ILocalRecordEntry> GetLocalOnlyEntryAsync(Guid localRecordId);
        Task<IReadOnlyList<ILocalRecordEntry>> GetAllLocalOnlyEntriesAsync();

        Task RefreshCachesAsync();

        bool IsCacheInitialized { get; }
        bool IsUpdatingFromServer { get; }
    }
}
