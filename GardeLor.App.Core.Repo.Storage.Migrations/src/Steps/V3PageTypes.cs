/*
 * Migration step 3 fills in missing identifiers, types and labels on the pages of stored files
 * ending in smap.json. Files are found recursively from the store's root and migrated
 * concurrently. Each file is read, its definition.pages array is walked in order, and the file is
 * written back only when some page was changed. A per-file exception is logged and counts as an
 * error, and the step reports success only when no file failed.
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
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class V3PageTypes : StorageMigrationStepBase
    {
        public V3PageTypes(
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

        public override int Version => 3;

        protected override async Task<bool> InternalExecuteAsync()
        {
            MigrateResultEnum[] migrateResults = await Task.WhenAll(FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty))
                .Where(path => path.EndsWith("smap.json", StringComparison.InvariantCultureIgnoreCase))
                .Select(MigrateApp))
                .ConfigureAwait(false);
            // All is true for an empty file list, so having no files means success without a
            // special case.
            return migrateResults.All(result => result != MigrateResultEnum.Error);
        }

        private async Task<MigrateResultEnum> MigrateApp(string filePath)
        {
            try
            {
                JObject sApp = await ReadJsonAsync<JObject>(filePath).ConfigureAwait(false);
                bool dirty = false;
                // A file without a definition object is treated as having no pages.
                List<JToken> pages = sApp["definition"]?["pages"].ToList() ?? new List<JToken>();
                for (int i = 0; i < pages.Count; i++)
                {
                    // A page that is not a JSON object makes this cast throw, so that file is
                    // reported as an error and is not written.
                    JObject page = (JObject)pages[i];
                    // The order matters: EnsurePageBrickId may set the type to Page, and
                    // EnsurePageType then replaces it with AboutPage for an unlabeled second page.
                    dirty |= EnsurePageBrickId(page);
                    dirty |= EnsureSectionBrickIds(page);
                    dirty |= EnsurePageType(page, i);
                }

                if (dirty)
                {
                    await WriteJsonAsync(sApp, filePath).ConfigureAwait(false);
                    return MigrateResultEnum.Successfull;
                }

                return MigrateResultEnum.NoChanges;
            }
            catch (Exception e)
            {
                Logger.Error(
                    e,
                    new Dictionary<string, string> { { "migrationStep", Version.ToString() } });
                return MigrateResultEnum.Error;
            }
        }

        private static bool EnsurePageType(JObject jPage, int i)
        {
            if (jPage.HasProperty("label"))
            {
                return false;
            }

            // Only the first two pages get fixed labels, and the second one also becomes an
            // AboutPage; pages from index 2 on stay unchanged.
            if (i == 0)
            {
                jPage["label"] = "Formular";
                return true;
            }

            if (i == 1)
            {
                jPage["label"] = "Rechtliche Angaben";
                jPage["type"] = "AboutPage";
                return true;
            }

            return false;
        }

        private static bool EnsurePageBrickId(JObject jPage)
        {
            // A page keeps its id unless the id is missing, null or whitespace; in that case it
            // gets a fixed id and its type is overwritten with Page.
            if (jPage.HasProperty("brickId") && !string.IsNullOrWhiteSpace(jPage["brickId"]?.Value<string>()))
            {
                return false;
            }

            jPage["brickId"] = "Page3789D679A6EB4054AC2714D3134D736E";
            jPage["type"] = "Page";
            return true;
        }

        private static bool EnsureSectionBrickIds(JObject jPage)
        {
            if (jPage.HasProperty("sections"))
            {
                if (!(jPage["sections"] is JArray jSections))
                {
                    return false;
                }

                // Every section lacking an id gets the same fixed id.
                foreach (JObject section in jSections.OfType<JObject>())
                {
                    if (section.HasProperty("brickId") && !string.IsNullOrWhiteSpace(section["brickId"]?.Value<string>()))
                    {
                        continue;
                    }

                    section["brickId"] = "Section3789D679A6EB4054AC2714D3134D736E";
                    section["type"] = "Section";
                }

                // True is returned whenever a sections array exists, even if every section already
                // had an id, so such a file is always written back.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike in step 10, this order is not relied on, because results are checked with All.
        /// </summary>
        private enum MigrateResultEnum
        {
            NoChanges = 0,
            Error,
            Successfull
        }
    }
}
