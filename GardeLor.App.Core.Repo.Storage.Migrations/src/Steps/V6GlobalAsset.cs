/*
 * Moves each asset in smap.json files from an id-based stored file to one named after its download
 * address. Every file under the storage root ending in smap.json is migrated concurrently. For
 * each asset object with fileId or type, the stored file is copied to a name built from the MD5
 * hash of its URL, and the asset is rewritten to hold only assetUri, lastModified and contentType.
 * Old asset files are gathered in a shared bag and deleted only after all files finish, and only
 * if none failed and at least one changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared.Security;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton)]
    public class V6GlobalAsset : StorageMigrationStepBase
    {
        /// <summary>
        /// Declared in rising severity: InternalExecuteAsync takes the Max of all results, so one
        /// Error outweighs Successful, which outweighs NoChanges.
        /// </summary>
        private enum MigrateResultEnum
        {
            NoChanges,
            Successful,
            Error
        }

        private readonly IAppConfiguration appConfiguration;
        /// <summary>
        /// Filled by MigrateAppAsync calls that run concurrently, hence a thread-safe bag; it is
        /// read only after all of them have finished.
        /// </summary>
        private readonly ConcurrentBag<string> filePathsToDelete;

        public V6GlobalAsset(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger, IAppConfiguration appConfiguration) : base(fileStorage, fileStorageAsync, logger)
        {
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (appConfiguration == null) throw new ArgumentNullException(nameof(appConfiguration));

            filePathsToDelete =  new ConcurrentBag<string>();
            this.appConfiguration = appConfiguration;
        }

        #region Implementation of IMigrationStep

        public override int Version => 6;

        protected override async Task<bool> InternalExecuteAsync()
        {
            var appPaths = FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty))
                .Where(path => path.EndsWith("smap.json", StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (!appPaths.Any())
            {
                return true;
            }

            var results = await  Task.WhenAll(
                    appPaths.Select(MigrateAppAsync))
                                     .ConfigureAwait(false);

            // For example NoChanges, Successful, Successful gives Successful; adding a single
            // Error gives Error.
            var result = results.Max();

            // Old files are deleted only here, so after an Error, or when nothing changed, they
            // are left in place.
            if (result == MigrateResultEnum.Successful)
            {
                foreach (var path in filePathsToDelete)
                {
                    try
                    {
                        // A file that cannot be deleted is skipped silently and does not change
                        // the result.
                        FileStorage.DeleteFile(path);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return result != MigrateResultEnum.Error;
        }
        
        private async Task<MigrateResultEnum> MigrateAppAsync(string filePath)
        {
            try
            {
                var json = await ReadJsonAsync<JObject>(filePath).ConfigureAwait(false);

                var mustSaveChanges = TransformAssetRecursively(json, filePath);

                if (mustSaveChanges)
                {
                    await WriteJsonAsync(json, filePath).ConfigureAwait(false);
                    return MigrateResultEnum.Successful;
                }
                else
                {
                    return MigrateResultEnum.NoChanges;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, new Dictionary<string, string> { { "migrationStep", Version.ToString() } });
                return MigrateResultEnum.Error;
            }
        }
        
        private bool TransformAssetRecursively(JObject node, string filePath)
        {
            var mustSaveChanges = false;
            foreach (var jProperty in node.Properties())
            {
                if (jProperty.Value is JArray)
                {
                    foreach (var child in jProperty.Values())
                    {
                        if (child is JObject jObject)
                        {
                            mustSaveChanges |= TransformAssetRecursively(jObject, filePath);
                        }
                    }
                }
                else if (jProperty.Value is JObject jObject)
                {
                    if (jProperty.Name == "asset")
                    {
                        mustSaveChanges |= TransformGlobalAsset2CustomAsset(jObject, filePath);
                    }
                    else
                    {
                        mustSaveChanges |= TransformAssetRecursively(jObject, filePath);
                    }
                }
            }

            return mustSaveChanges;
        }

        private bool TransformGlobalAsset2CustomAsset(JObject asset, string filePath)
        {
            // Assets with neither fileId nor type are left unchanged and count as no change.
            if (!asset.HasProperty("fileId") && !asset.HasProperty("type"))
            {
                return false;
            }

            // These values are read first because RemoveAll below clears the object.
            var lastModified = asset["lastModified"];
            var contentType = asset["contentType"];
            var assetId = asset["assetId"];
            var fileId = asset["fileId"];
            var type = asset["type"];

            var backendUrl = appConfiguration.BackendApiEndpoint;
            var assetUrl = $"{backendUrl}Runtime/GlobalAssets/{type}/{assetId:N}/{fileId}";

            // The Asset folder sits beside the smap.json file's parent folder: for
            // Root/App/Sub/smap.json it is Root/App/Asset.
            var assetParentFolderPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(filePath)) ?? "", "Asset");
            var oldPath = Path.Combine(assetParentFolderPath, $"{assetId}.asset");
            
            // The name depends only on the URL, so assets with the same URL map to the same file;
            // the copy overwrites an existing target.
            var fileName = assetUrl.ToMd5Hash() + ".asset";
            var newPath = Path.Combine(assetParentFolderPath, fileName);
            if (!FileStorage.TryCopy(oldPath, newPath, true))
            {
                // Caught in MigrateAppAsync, which logs it and marks this file as Error, leaving
                // the JSON unwritten.
                throw new IOException($"could not copy {oldPath} to {newPath}");
            }

            // Afterwards the asset holds only three properties; fileId, type, assetId and any
            // others are dropped.
            asset.RemoveAll();
            asset["assetUri"] = assetUrl;
            asset["lastModified"] = lastModified;
            asset["contentType"] = contentType;

            if (!filePathsToDelete.Contains(oldPath))
            {
                filePathsToDelete.Add(oldPath);
            }
            
            return true;
        }
        #endregion
    }
}
