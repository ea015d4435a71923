/*
 * Rewrites each asset object whose lastModified is the bare text 0001-01-01T00:00:00 so that it
 * carries a trailing Z, in every file under the storage root whose path ends in smap.json.
 * InternalExecuteAsync starts MigrateApp on all matching files at once. MigrateApp reads the JSON,
 * lets EnsureAssetRecursively walk it, and writes the file back only when something changed. A
 * failure in one file is logged and returned as Error without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton)]
    public class V4AssetLastModified : StorageMigrationStepBase
    {
        /// <summary>
        /// Only Error affects the step's result, so the order of these members does not matter
        /// here.
        /// </summary>
        private enum MigrateResultEnum
        {
            NoChanges,
            Error,
            Successfull
        }

        public V4AssetLastModified(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger) : base(fileStorage, fileStorageAsync, logger)
        {
            // These checks run only after the base constructor has already received the arguments.
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (logger == null) throw new ArgumentNullException(nameof(logger));
        }

        #region Implementation of IMigrationStep

        public override int Version => 4;

        protected override async Task<bool> InternalExecuteAsync()
        {
            // Task.WhenAll runs all files concurrently and waits for every one, so an Error in one
            // file does not cancel the rest.
            var migrateResults = await Task.WhenAll(
                    FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty))
                               .Where(path => path.EndsWith("smap.json", StringComparison.InvariantCultureIgnoreCase))
                               .Select(MigrateApp))
                                           .ConfigureAwait(false);

            // NoChanges counts as success, so a store with no smap.json file, or nothing to fix,
            // yields true.
            return migrateResults.All(result => result != MigrateResultEnum.Error);
        }

        private async Task<MigrateResultEnum> MigrateApp(string filePath)
        {
            try
            {
                var json = await ReadJsonAsync<JObject>(filePath).ConfigureAwait(false);

                var mustSaveChanges = EnsureAssetRecursively(json);

                if (mustSaveChanges)
                {
                    await WriteJsonAsync(json, filePath).ConfigureAwait(false);
                    return MigrateResultEnum.Successfull;
                }
                else
                {
                    return MigrateResultEnum.NoChanges;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, new Dictionary<string, string> {{"migrationStep", Version.ToString()}});
                return MigrateResultEnum.Error;
            }
        }

        /// <summary>
        /// Nested objects and objects inside arrays are searched further, but arrays inside arrays
        /// are not entered. An object under a property named asset goes to EnsureLastModified and
        /// is not searched below. Returns true if any asset changed.
        /// </summary>
        private static bool EnsureAssetRecursively(JObject node)
        {
            var mustSaveChanges = false;
            foreach (var jProperty in node.Properties())
            {
                if ((jProperty.Value as JArray) != null)
                {
                    foreach (var child in jProperty.Values())
                    {
                        if (child is JObject jObject)
                        {
                            mustSaveChanges |= EnsureAssetRecursively(jObject);
                        }
                    }
                }
                else if (jProperty.Value is JObject jObject)
                {
                    if (jProperty.Name == "asset")
                    {
                        mustSaveChanges |= EnsureLastModified(jObject);
                    }
                    else
                    {
                        mustSaveChanges |= EnsureAssetRecursively(jObject);
                    }
                }
            }

            return mustSaveChanges;
        }

        private static bool EnsureLastModified(JObject asset)
        {
            // Only this exact zone-less text is touched, so 0001-01-01T00:00:00 becomes
            // 0001-01-01T00:00:00Z. Any other value, or a missing lastModified, leaves the asset
            // as it is.
            if (asset.HasProperty("lastModified") && asset["lastModified"]?.Value<string>() == "0001-01-01T00:00:00")
            {
                asset["lastModified"] = "0001-01-01T00:00:00Z";
                return true;
            }

            return false;
        }

        #endregion
    }
}
