using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Keeps the ids of the release announcements already shown as one JSON list in the file at the
    /// storage root. Ids are only added, never removed.
    /// </summary>
    [Service(typeof(IReleaseAnnouncementsRepo))]
    public class ReleaseAnnouncementsRepo : AbstractIoRepoBase, IReleaseAnnouncementsRepo
    {
        public ReleaseAnnouncementsRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService)
            : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
        }

        /// <summary>
        /// A missing file reads as no ids shown.
        /// </summary>
        public async Task<IEnumerable<Guid>> ReadShownIdsAsync()
        {
            var ids = await ReadJsonAsync<List<Guid>>(StorageFolders.GetReleaseAnnouncementsFilePath()).ConfigureAwait(false);
            return ids ?? new List<Guid>();
        }

        public Task WriteShownIdAsync(Guid notificationId)
        {
            return WriteShownIdsAsync(new[] { notificationId });
        }

        /// <summary>
        /// Read, merge and write happen under one lock, so ids written in parallel are all kept.
        /// </summary>
        public async Task WriteShownIdsAsync(IEnumerable<Guid> newIds)
        {
            if (newIds == null)
            {
                throw new ArgumentNullException(nameof(newIds));
            }

            var filePath = StorageFolders.GetReleaseAnnouncementsFilePath();
            using (await CriticalSection.CreateAsync(filePath).ConfigureAwait(false))
            {
                var ids = (await ReadShownIdsAsync().ConfigureAwait(false))
                    .Union(newIds)
                    .ToList();
                await WriteJsonAsync(ids, filePath, true).ConfigureAwait(false);
            }
        }
    }
}
