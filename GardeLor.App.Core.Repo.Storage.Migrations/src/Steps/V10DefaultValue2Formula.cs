/*
 * Migration step 10 rewrites stored files ending in smap.json so that input bricks carry their
 * default text as a value formula instead of a defaultValue property. Files are found recursively
 * from the store's root and migrated concurrently. Each file is read, walked depth first for
 * objects whose type is Input, and written back only when something changed. A per-file exception
 * is logged and counted as an error, which makes the step report failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class V10DefaultValue2Formula : StorageMigrationStepBase
    {
        public V10DefaultValue2Formula(
            IMvxFileStore fileStorage,
            IMvxFileStoreAsync fileStorageAsync,
            ILogService logger)
            : base(fileStorage, fileStorageAsync, logger)
        {
            if (fileStorage == null)
            {
                throw new ArgumentNullException(nameof(fileStorage));
            }

            if (fileStorageAsync == null)
            {
                throw new ArgumentNullException(nameof(fileStorageAsync));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
        }

        public override int Version => 10;

        protected override async Task<bool> InternalExecuteAsync()
        {
            var filePaths = FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty))
                .Where(path => path.EndsWith("smap.json", StringComparison.InvariantCultureIgnoreCase)).ToList();

            // This early return is needed because Max on an empty result sequence would throw.
            if (!filePaths.Any())
            {
                // Nothing to migrate
                return true;
            }

            // ReSharper disable once ConvertIfStatementToReturnStatement
            if ((await filePaths.Select(MigrateAppAsync).WhenAll().ConfigureAwait(false)).Max() == MigrateResultEnum.Error)
            {
                // Error has the largest enum value, so the maximum equals Error exactly when at
                // least one file failed; for example, NoChanges, Successful and Error give Error,
                // and the step returns false.
                return false;
            }

            return true;
        }

        private async Task<MigrateResultEnum> MigrateAppAsync(string filePath)
        {
            try
            {
                // A failed read gives null here, and walking null throws, so the file lands in the
                // catch as Error.
                JObject sApp = await ReadJsonAsync<JObject>(filePath).ConfigureAwait(false);

                if (TransformDefaultValueRecursively(sApp))
                {
                    await WriteJsonAsync(sApp, filePath).ConfigureAwait(false);

                    return MigrateResultEnum.Successful;
                }

                // no changes happend
                return MigrateResultEnum.NoChanges;
            }
            catch (Exception exception)
            {
                Logger.Error(
                    exception,
                    new Dictionary<string, string> { { "migrationStep", Version.ToString() } });

                return MigrateResultEnum.Error;
            }
        }

        private bool TransformDefaultValueRecursively(JObject node)
        {
            bool changes = false;

            foreach (var property in node.Properties())
            {
                // Once a node's type is Input, its remaining properties and children are not
                // visited. Returning at once also stops the loop over a node that the transform
                // has just altered.
                if (property.Name == "type" && property.Value.Value<string>() == "Input")
                {
                    // found inputBrick
                    return TransformDefaultValue2Formula(node);
                }
                else if (property.Value is JObject jObject)
                {
                    changes |= TransformDefaultValueRecursively(jObject);
                }
                else if (property.Value is JArray)
                {
                    // Only object elements of an array are searched; plain values and nested
                    // arrays are skipped.
                    foreach (JToken sectionToken in property.Values())
                    {
                        if (sectionToken is JObject sectionObject)
                        {
                            changes |= TransformDefaultValueRecursively(sectionObject);
                        }
                    }
                }
            }

            return changes;
        }

        private bool TransformDefaultValue2Formula(JObject inputBrick)
        {
            if (!inputBrick.HasProperty("defaultValue"))
            {
                return false;
            }

            string defaultValue = inputBrick["defaultValue"]?.Value<string>();

            // The property is removed even when it is empty, so a blank defaultValue still counts
            // as a change.
            inputBrick.Remove("defaultValue");

            if (string.IsNullOrEmpty(defaultValue))
            {
                return true;
            }

            if (inputBrick.HasProperty("valueSource"))
            {
                // An existing non-null valueSource is kept; only a missing one or an explicit JSON
                // null is replaced.
                if (inputBrick["valueSource"]?.Type != JTokenType.Null)
                {
                    return true;
                }
            }

            // Example: {type: Input, defaultValue: abc} becomes {type: Input, valueSource:
            // {valueFormula: {value: abc, type: string}}}.
            inputBrick["valueSource"] = new JObject
            {
                {
                    "valueFormula", new JObject
                    {
                        {"value", defaultValue},
                        {"type", "string"}
                    }
                }
            };

            return true;
        }

        private enum MigrateResultEnum
        {
            /// <summary>
            /// The order matters: InternalExecuteAsync relies on Error being the largest value.
            /// </summary>
            NoChanges = 0,
            Successful,
            Error
        }
    }
}
