/*
 * Holds the installed smaps in memory as two lists, regular and preview, mirrored to two JSON
 * index files. The lists load lazily on the first Add or Get through EnsureInitializedAsync, and
 * SaveAsync rewrites both files after each Add or Remove. smapInfoListLock guards every read or
 * change of the lists. CriticalSection serialises loading and saving, so file I/O never runs
 * inside the lock. The class is registered as a singleton, so all callers share the same lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    [Service(typeof(ISmapInfoRepo), ServiceBehaviour.Singleton)]
    public class SmapInfoRepo : AbstractIoRepoBase, ISmapInfoRepo
    {
        /// <summary>
        /// Guards both lists; it is held only for short in-memory work and never across an await.
        /// </summary>
        private readonly object smapInfoListLock;
        private readonly List<SmapInfo> smapInfos;
        private readonly List<SmapInfo> testSmapInfos;

        /// <summary>
        /// Set once both index files have been read; nothing resets it.
        /// </summary>
        private bool initialized;

        public SmapInfoRepo(
            IMvxFileStore fileStorage,
            IMvxFileStoreAsync fileStorageAsync,
            IJSONFileValidator jsonFileValidator,
            ILogService logService)
            : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
            Ensure.IsNotNull(fileStorage, nameof(fileStorage));
            Ensure.IsNotNull(fileStorageAsync, nameof(fileStorageAsync));
            Ensure.IsNotNull(jsonFileValidator, nameof(jsonFileValidator));
            Ensure.IsNotNull(logService, nameof(logService));

            smapInfoListLock = new object();
            smapInfos = new List<SmapInfo>();
            testSmapInfos = new List<SmapInfo>();

        }

        /// <summary>
        /// Throws if the target list already holds an info with the same TokenId; otherwise the
        /// whole index is saved after the add.
        /// </summary>
        public async Task AddAsync(SmapInfo smapInfo)
        {
            Ensure.IsNotNull(smapInfo, nameof(smapInfo));

            await EnsureInitializedAsync().ConfigureAwait(false);

                lock (smapInfoListLock)
                {
                    // The duplicate check is per list, so one TokenId may appear once among
                    // regular infos and once among preview infos.
                    var list = smapInfo.IsPreview ? testSmapInfos : smapInfos;
                    if (list.Any(x => x.TokenId == smapInfo.TokenId))
                        throw new InvalidOperationException(
                            $"smapInfo with tokenId: {smapInfo.TokenId} already present; There can be only one!");

                    list.Add(smapInfo);
                }

                await SaveAsync().ConfigureAwait(false);
        }

        public Task RemoveAsync(SmapInfo smapInfo)
        {
            Ensure.IsNotNull(smapInfo, nameof(smapInfo));

                // Removes the info using the list's default equality, then rewrites both index
                // files; it does not load the index first.
                lock (smapInfoListLock)
                {
                    var list = smapInfo.IsPreview ? testSmapInfos : smapInfos;
                    list.Remove(smapInfo);
                }

                return SaveAsync();
        }

        public async Task<SmapInfo> GetAsync(Guid tokenId)
        {
            // SingleOrDefault returns null when no info matches and throws when more than one info
            // across both lists has this TokenId.
            return (await GetAllAsync().ConfigureAwait(false)).SingleOrDefault(info => info.TokenId == tokenId);
        }

        public async Task<IEnumerable<SmapInfo>> GetAllAsync()
        {
            await EnsureInitializedAsync().ConfigureAwait(false);

                lock (smapInfoListLock)
                {
                    // Returns a copy with regular infos first, so callers can enumerate it while
                    // the lists change.
                    return smapInfos.Concat(testSmapInfos).ToList();
                }
        }

        /// <summary>
        /// Copies both lists under the lock and writes the copies outside it, so slow writes don't
        /// block readers. The critical section keeps two saves, or a save and the initial load,
        /// from interleaving.
        /// </summary>
        public async Task SaveAsync()
        {
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                List<SmapInfo> testInfos;
                List<SmapInfo> infos;
                lock (smapInfoListLock)
                {
                    infos = smapInfos.ToList();
                    testInfos = testSmapInfos.ToList();
                }

                await WriteAppIndexAsync(infos, AppTypeFolderEnum.Apps).ConfigureAwait(false);
                await WriteAppIndexAsync(testInfos, AppTypeFolderEnum.TestApps).ConfigureAwait(false);
            }
        }

        private async Task<IList<SmapInfo>> GetAppIndexAsync(AppTypeFolderEnum folderType)
        {
            var path = GetFilePath(folderType);
            var index = await ReadJsonAsync<IList<SmapInfo>>(path).ConfigureAwait(false);

            // A null index is passed on, so the caller keeps its current list.
            if (index == null) return null;

            // Check the file system to ensure the indexed toke is present
            foreach (var info in index)
            {
                if (info.ActiveToken == null) continue;

                var definitionPath = StorageFolders.GetSmapDefinitionFile(info.ActiveToken);
                // This only sets NeedsReinstall; a token whose definition file is present keeps
                // whatever flag the index stored.
                if(!FileStorage.Exists(definitionPath)) info.ActiveToken.NeedsReinstall = true;
            }

            return index;
        }

        private Task WriteAppIndexAsync(IList<SmapInfo> infos, AppTypeFolderEnum folderType)
        {
            var path = GetFilePath(folderType);
            return WriteJsonAsync(infos, path, true);
        }

        private async Task EnsureInitializedAsync()
        {
            if (initialized) return;

            // Multithreding protection
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
            {
                // Checked again inside the critical section, because another caller may have
                // finished loading while this one waited.
                if (initialized) return;

                var infos = await GetAppIndexAsync(AppTypeFolderEnum.Apps).ConfigureAwait(false);
                var testInfos = await GetAppIndexAsync(AppTypeFolderEnum.TestApps).ConfigureAwait(false);

                    lock (smapInfoListLock)
                    {
                        // A null index leaves the in-memory list unchanged rather than clearing
                        // it.
                        if (infos != null)
                        {
                            smapInfos.Clear();
                            smapInfos.AddRange(DistinctInfos(infos));
                        }

                        if (testInfos != null)
                        {
                            var distinctTestInfos = DistinctInfos(testInfos).ToList();
                            // IsPreview is derived from the file an info came from, and Add and
                            // Remove use the same flag to pick a list.
                            foreach (var info in distinctTestInfos) info.IsPreview = true;

                            testSmapInfos.Clear();
                            testSmapInfos.AddRange(distinctTestInfos);
                        }
                    }

                // Set only after both lists are filled, so if a read throws the flag stays false
                // and the next call tries again.
                initialized = true;
            }
        }

        private static string GetFilePath(AppTypeFolderEnum folderType)
        {
            switch (folderType)
            {
                case AppTypeFolderEnum.Apps:
                    return StorageFolders.GetAppIndexFile();

                case AppTypeFolderEnum.TestApps:
                    return StorageFolders.GetTestSmapIndexFile();

                default:
                    // Any value other than Apps or TestApps throws.
                    throw new ArgumentOutOfRangeException(nameof(folderType), folderType,
                        $"{nameof(AppTypeFolderEnum)} has unexpected value {folderType}");
            }
        }

        private static IEnumerable<SmapInfo> DistinctInfos(IEnumerable<SmapInfo> infos)
        {
            // Keeps the first info for each TokenId in file order, so [A(id1), B(id1), C(id2)]
            // gives [A, C].
            return infos.GroupBy(x => x.TokenId).Select(x => x.First());
        }
    }
}
