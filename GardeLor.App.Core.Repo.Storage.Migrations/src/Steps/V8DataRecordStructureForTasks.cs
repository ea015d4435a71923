/*
 * Turns each draft.json found under a "Data" folder in native storage into a record.json in the
 * same folder. A draft without a SendDate becomes the record itself. A sent one is built from its
 * finished.json, merged with the matching job from the "Jobs" folder. Those jobs are loaded once
 * into the jobs field before the per-file loop that reads them. Each file yields NoChanges,
 * Successful or Error, and the worst of these decides whether the Jobs folder is deleted and
 * whether the step succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using NodaTime;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class V8DataRecordStructureForTasks : StorageMigrationStepBase
    {
        /// <summary>
        /// Only used to copy AppSettingsRuntimeId into records that have a server id.
        /// </summary>
        private readonly IMigrationSettings migrationSettings;
        /// <summary>
        /// Set in InternalExecuteAsync before any MigrateAppAsync call and stays null until then,
        /// which is why the lookup uses ?.
        /// </summary>
        private IEnumerable<JObject> jobs;

        public V8DataRecordStructureForTasks(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger, IMigrationSettings migrationSettings)
            : base(fileStorage, fileStorageAsync, logger)
        {
            if (fileStorage == null)
                throw new ArgumentNullException(nameof(fileStorage));

            if (fileStorageAsync == null)
                throw new ArgumentNullException(nameof(fileStorageAsync));

            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (migrationSettings == null)
                throw new ArgumentNullException(nameof(migrationSettings));

            this.migrationSettings = migrationSettings;
        }

        public override int Version => 8;

        protected override async Task<bool> InternalExecuteAsync()
        {
            // Path segments are compared whole, so ".../Data/x/draft.json" matches but
            // ".../MyData/x/draft.json" does not. The suffix test is case-insensitive and also
            // accepts names like "olddraft.json".
            List<string> filesPath = FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty)).ToList();
            List<string> dataRecordFilePaths = filesPath.Where(p => p.Split(Path.DirectorySeparatorChar).Contains("Data") && p.EndsWith("draft.json", StringComparison.InvariantCultureIgnoreCase)).ToList();

            // With no drafts the step succeeds at once, and neither reads nor deletes the Jobs
            // folder.
            if (!dataRecordFilePaths.Any())
                return true;

            // Must finish before the loop, because sent drafts are matched against these job
            // objects.
            this.jobs = await filesPath.Where(path => path.Split(Path.DirectorySeparatorChar).Contains("Jobs")).ToList().Select(this.ReadJsonAsync<JObject>).WhenAll().ConfigureAwait(false);

            List<MigrateResultEnum> migrateResults = new List<MigrateResultEnum>();
            // Files run one after another, and one failing file does not stop the rest because
            // MigrateAppAsync turns exceptions into Error.
            foreach (string path in dataRecordFilePaths)
            {
                MigrateResultEnum success = await this.MigrateAppAsync(path).ConfigureAwait(false);
                migrateResults.Add(success);
            }

            // Max relies on the enum order NoChanges < Successful < Error. For example
            // {Successful, NoChanges} gives Successful, while {Successful, Error} gives Error. The
            // list is never empty here, so Max cannot throw.
            MigrateResultEnum migratedResultEnum = migrateResults.Max();
            if (migratedResultEnum == MigrateResultEnum.Successful)
            {
                // SingleOrDefault throws if more than one top-level folder has a "Jobs" segment.
                // The Jobs folder is removed only when no file failed.
                string jobsPath = FileStorage.GetFoldersIn(FileStorage.NativePath(string.Empty)).SingleOrDefault(f => f.Split(Path.DirectorySeparatorChar).Contains("Jobs"));
                if (jobsPath != null)
                    FileStorage.DeleteFolder(jobsPath, recursive: true);
            }

            // NoChanges and Successful both count as success.
            return migratedResultEnum != MigrateResultEnum.Error;
        }

        /// <summary>
        /// Returns the outcome for one draft instead of throwing, logging any exception with the
        /// step version.
        /// </summary>
        private async Task<MigrateResultEnum> MigrateAppAsync(string draftFilePath)
        {
            if (draftFilePath.EndsWith("draft.json", StringComparison.InvariantCultureIgnoreCase) == false)
                return MigrateResultEnum.NoChanges;

            try
            {
                JObject appData = await this.ReadJsonAsync<JObject>(draftFilePath).ConfigureAwait(false);
                // A draft without Metadata is left untouched and counts as Error.
                if (!appData.HasProperty("Metadata"))
                    return MigrateResultEnum.Error;

                // GetDirectoryName returns null for a root path, which cannot hold a record.
                string dataRecordFolderPath = Path.GetDirectoryName(draftFilePath);
                if (dataRecordFolderPath == null)
                    return MigrateResultEnum.Error;

                string recordFilePath = Path.Combine(dataRecordFolderPath, "record.json");

                JToken metadata = appData["Metadata"];

                if (metadata == null)
                {
                    this.Logger.Error("Error on Migration V8", new Dictionary<string, string> { { "migrationStep", this.Version.ToString() } });
                    return MigrateResultEnum.Error;
                }

                JToken recordId = metadata["Id"];

                // A missing SendDate marks an unsent draft, which becomes the record directly.
                Instant? sendDate = metadata["SendDate"]?.As<Instant>();
                if (sendDate.HasValue == false)
                {
                    // Missing dates fall back to the current UTC time.
                    appData["CreatedDate"] = metadata["FirstModified"]?.As<DateTime>() ?? DateTime.UtcNow;
                    appData["ModifiedDate"] = metadata["LastModified"]?.As<DateTime>() ?? DateTime.UtcNow;
                    int? namingIndex = metadata.Value<int?>("NamingIndex");

                    // Only drafts that have a NamingIndex get a title, built by passing the index
                    // into the localized title format.
                    if (namingIndex.HasValue)
                    {
                        string format = AppResources.DraftDataRecord_DraftTitleWithCount;
                        appData["Title"] = string.Format(format, namingIndex);
                    }

                    // Metadata is dropped so it does not carry into record.json. The draft is
                    // deleted only after the write, so a failed write leaves it in place as Error.
                    appData.Remove("Metadata");
                    await this.WriteJsonAsync(appData, recordFilePath).ConfigureAwait(false);
                    this.DeleteFileWithoutException(draftFilePath);
                    return MigrateResultEnum.Successful;
                }

                string finishedJsonPath = Path.Combine(dataRecordFolderPath, "finished.json");
                // A missing or unreadable finished.json throws and ends in the catch as Error.
                JObject finishedJson = await this.ReadJsonAsync<JObject>(finishedJsonPath).ConfigureAwait(false);

                finishedJson["CreatedDate"] = metadata["FirstModified"]?.As<DateTime>() ?? DateTime.UtcNow;
                finishedJson["ModifiedDate"] = metadata["LastModified"]?.As<DateTime>() ?? DateTime.UtcNow;
                // The job is matched by DataRecordId equal to the draft's Id. Duplicate matches
                // make SingleOrDefault throw, and no match leaves ValidationErrors null.
                JObject job = this.jobs?.SingleOrDefault(job => job["DataRecordId"]?.Equals(recordId) ?? false);
                finishedJson["ValidationErrors"] = job?["ValidationErrors"];

                // Server fields are copied only when the job holds a Guid ServerRecordId.
                // LastSentModifiedDate is set only when a completed date also exists, equating it
                // with the current ModifiedDate.
                if (job?["ServerRecordId"]?.As<Guid>() is Guid)
                {
                    if (job?["ServerCompletedDate"]?.As<Instant>() is Instant)
                        finishedJson["LastSentModifiedDate"] = finishedJson["ModifiedDate"];
                    finishedJson["ServerRecordId"] = job?["ServerRecordId"];
                    finishedJson["Revision"] = 0;
                    finishedJson["RecordType"] = "Record";
                    finishedJson["RuntimeInstanceId"] = this.migrationSettings.AppSettingsRuntimeId;
                    finishedJson["ReceivedDate"] = job?["ServerReceivedDate"];
                    finishedJson["CompletedDate"] = job?["ServerCompletedDate"];
                    finishedJson["DeletedOn"] = null;
                    finishedJson["RemovedFromServer"] = null;
                }

                // Written before either source file is deleted, so a failure never loses both.
                await this.WriteJsonAsync(finishedJson, recordFilePath).ConfigureAwait(false);

                this.DeleteFileWithoutException(draftFilePath);
                this.DeleteFileWithoutException(finishedJsonPath);
                return MigrateResultEnum.Successful;
            }
            catch (Exception e)
            {
                this.Logger.Error(e, new Dictionary<string, string> { { "migrationStep", this.Version.ToString() } });
                return MigrateResultEnum.Error;
            }
        }

        /// <summary>
        /// Swallows every exception so that cleanup cannot turn an already-written record into
        /// Error.
        /// </summary>
        private void DeleteFileWithoutException(string filePath)
        {
            try
            {
                this.FileStorage.DeleteFile(filePath);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Declaration order is significant, because Max over these values picks the worst outcome.
        /// </summary>
        private enum MigrateResultEnum
        {
            NoChanges,
            Successful,
            Error
        }
    }
}
