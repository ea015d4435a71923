/*
 * Routes each record-entry query to a cache kept per token id. Caches are created on first request
 * through the injected factory and reused for the lifetime of the service, so every call for the
 * same token reaches the same cache.
 */
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace GardeLor.App.Core.Services.DataRecords
{
	[Service(typeof(IRecordEntryService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
	public class RecordEntryService : IRecordEntryService
	{
		/// <summary>
		/// Creates the cache for one token id and is called once per token.
		/// </summary>
		private readonly RecordEntryCache.Factory factory;
		private readonly object lockObj;
		private readonly Dictionary<Guid, IRecordEntryCache> recordEntryCaches;

		public RecordEntryService(RecordEntryCache.Factory factory)
		{
			if (factory == null)
				throw new ArgumentNullException(nameof(factory));

			lockObj = new object();
			recordEntryCaches = new Dictionary<Guid, IRecordEntryCache>();
			this.factory = factory;
		}

		public Task RefreshCachesAsync(Guid tokenId)
			=> GetEntryCache(tokenId).RefreshCachesAsync();

		public bool IsCacheInitialized(Guid tokenId)
			=> GetEntryCache(tokenId).IsCacheInitialized;

		public bool IsCacheUpdatingFromBackend(Guid tokenId)
			=> GetEntryCache(tokenId).IsUpdatingFromServer;

		public Task<IReadOnlyList<IDataRecordEntry>> GetEntriesFromCacheAsync(Guid tokenId)
			=> GetEntryCache(tokenId).GetAllEntriesFromCacheAsync();

		public Task<IReadOnlyList<ILocalRecordEntry>> GetLocalOnlyEntriesAsync(Guid tokenId)
			=> GetEntryCache(tokenId).GetAllLocalOnlyEntriesAsync();

		public Task<ILocalRecordEntry> GetLocalOnlyEntryAsync(Guid tokenId, Guid localRecordId)
			=> GetEntryCache(tokenId).GetLocalOnlyEntryAsync(localRecordId);

		private IRecordEntryCache GetEntryCache(Guid tokenId)
		{
			// The lock makes lookup and creation one step, so two threads asking for a new token
			// cannot both create a cache and have Add throw on the duplicate key.
			lock (lockObj)
			{
				if (recordEntryCaches.TryGetValue(tokenId, out var cache))
					return cache;

				cache = factory(tokenId);
				recordEntryCaches.Add(tokenId, cache);

				return cache;
			}
		}
	}
}
