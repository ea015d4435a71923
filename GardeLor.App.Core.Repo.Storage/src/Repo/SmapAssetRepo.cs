/*
 * Locates, checks, reads, writes and prunes a smap's asset files, building each path through
 * StorageFolders from a token or SmapInfo plus a file name. File access goes through FileStorage
 * and the read, write, size, checksum and delete helpers inherited from AbstractIoRepoBase. The
 * class is registered with NewInstance behaviour, so each resolution gets its own instance, and it
 * keeps no state beyond the injected services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    [Service(typeof(SmapAssetRepo), ServiceBehaviour.NewInstance)]
    public class SmapAssetRepo : AbstractIoRepoBase
    {
        public SmapAssetRepo(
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
        }

        /// <summary>
        /// An asset counts as complete only if its file exists, its size equals asset.Size and its
        /// checksum matches. The cheap checks run first, so the checksum is computed only for a
        /// file of the right size. A null CheckSum member throws through EnsureNotNull before any
        /// file is touched.
        /// </summary>
        public async Task<bool> CheckSmapAssetFileCompleteAndCorrectAsync(
            TokenDescriptor token, JalrefenAsset asset)
        {
            Ensure.IsNotNull(token, nameof(token));
            Ensure.IsNotNull(asset, nameof(asset));

            var checkSum = EnsureNotNull.ForArgumentMember(() => asset.CheckSum);

            var fullName = StorageFolders.GetSmapAssetsFile(token, asset.FileName);
            if (!FileStorage.Exists(fullName)) return false;

            var fileSize = GetFileSize(fullName);
            if (fileSize != asset.Size) return false;

            var fileCheckSum = await GetCheckSumAsync(fullName).ConfigureAwait(false);

            var result = CheckSumEquals(checkSum, fileCheckSum);
            return result;
        }

        public string GetSmapAssetFileFullPath(TokenDescriptor token, JalrefenAsset asset)
        {
            Ensure.IsNotNull(token, nameof(token));
            Ensure.IsNotNull(asset, nameof(asset));

            var fullName = StorageFolders.GetSmapAssetsFile(token, asset.FileName);
            var path = FileStorage.NativePath(fullName);

            return path;
        }

        /// <summary>
        /// An empty assetCheckSum counts as a match, so an asset with no recorded checksum passes
        /// on size alone; null is already rejected above. Otherwise the comparison is ordinal and
        /// ignores case, so "AB12" equals "ab12".
        /// </summary>
        public static bool CheckSumEquals(string assetCheckSum, string checkSum)
        {
            Ensure.IsNotNull(assetCheckSum, nameof(assetCheckSum));
            Ensure.IsNotNull(checkSum, nameof(checkSum));

            return string.IsNullOrEmpty(assetCheckSum) || string.Compare(assetCheckSum, checkSum, StringComparison.OrdinalIgnoreCase) == 0 ;
        }

        public Task<bool> ReadAssetAsync(TokenDescriptor token, string assetId, Func<Stream, Task<bool>> read)
        {
            Ensure.IsNotNull(token, nameof(token));
            Ensure.IsNotNull(assetId, nameof(assetId));
            Ensure.IsNotNull(read, nameof(read));

            // The asset id is used directly as the file name inside the token's asset folder.
            var fileName = StorageFolders.GetSmapAssetsFile(token, assetId);
            return ReadBinaryAsync(fileName, read);
        }

        /// <summary>
        /// Deletes every file in the smap's asset folder whose bare file name is not in
        /// usedAssetList; a missing folder means there is nothing to delete.
        /// </summary>
        public async Task DeleteUnusedSmapAssetsAsync(SmapInfo smapInfo, List<string> usedAssetList)
        {
            Ensure.IsNotNull(smapInfo, nameof(smapInfo));
            Ensure.IsNotNull(usedAssetList, nameof(usedAssetList));

            var folderPath = StorageFolders.GetSmapAssetsFolder(smapInfo);
            if (!FileStorage.FolderExists(folderPath)) return;

            var storedAssetFileNames = FileStorage
                .GetFilesIn(folderPath)
                .Select(Path.GetFileName)
                .ToList();

            // Except uses the default case-sensitive string comparer and yields each name once.
            // For example, stored [a.png, b.png] with used [a.png] deletes only b.png.
            var unusedAssets = storedAssetFileNames.Except(usedAssetList);
            foreach (var unusedAsset in unusedAssets)
            {
                var assetPath = StorageFolders.GetSmapAssetsFile(smapInfo, unusedAsset);
                // Deletions run one at a time, and each is awaited before the next starts.
                await DeleteFileAsync(assetPath).ConfigureAwait(false);
            }
        }

        public bool CheckCustomAssetExists(TokenDescriptor token, CustomAsset asset)
        {
            Ensure.IsNotNull(token, nameof(token));
            Ensure.IsNotNull(asset, nameof(asset));

            var fileName = EnsureNotNull.ForArgumentMember(() => asset.FileName);
            var assetFileName = StorageFolders.GetSmapAssetsFile(token, fileName);

            return FileStorage.Exists(assetFileName);
        }
        
        /// <summary>
        /// Writes the stream to the asset's file in the token's asset folder and returns the string
        /// that WriteBinaryAsync produces.
        /// </summary>
        public Task<string> SaveAssetFileAsync(
            TokenDescriptor token, 
            IAsset asset, 
            Stream stream)
        {
            Ensure.IsNotNull(token, nameof(token));
            Ensure.IsNotNull(asset, nameof(asset));
            Ensure.IsNotNull(stream, nameof(stream));

            var fileName = EnsureNotNull.ForArgumentMember(() => asset.FileName);
            var assetFileName = StorageFolders.GetSmapAssetsFile(token, fileName);
            return WriteBinaryAsync(assetFileName, stream);
        }
    }
}
