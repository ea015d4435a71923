/*
 * Moves data records stored as single JSON files into one folder per record. Each JSON file in a
 * Data folder, other than draft.json and finished.json, is migrated concurrently. Its content,
 * with SendDate replaced by a Metadata object, is written as draft.json in DataRecords/<id> beside
 * it; for files other than currentstate.json, the unchanged content is also written there as
 * finished.json. Every file it names through a FileId property is copied into that folder. The
 * source JSON and copied files are gathered in a shared bag and deleted only when no record
 * failed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.File;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations.Steps
{
    [Service(typeof(IMigrationStep), ServiceBehaviour.Singleton)]
    public class V7DataRecordsFolderStructure : StorageMigrationStepBase
    {
        /// <summary>
        /// Declared in rising severity, so the Max over all results is Error if any file failed.
        /// </summary>
        private enum MigrateResultEnum
        {
            NoChanges,
            Successful,
            Error
        }

        /// <summary>
        /// Shared by the concurrent MigrateAppAsync calls. Paths are added before a record's file
        /// copies finish, so deletion must wait for the overall result.
        /// </summary>
        private readonly ConcurrentBag<string> filePathsToDelete;

        public V7DataRecordsFolderStructure(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, ILogService logger) : base(fileStorage, fileStorageAsync, logger)
        {
            if (fileStorage == null) throw new ArgumentNullException(nameof(fileStorage));
            if (fileStorageAsync == null) throw new ArgumentNullException(nameof(fileStorageAsync));
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            filePathsToDelete = new ConcurrentBag<string>();
        }

        #region Implementation of IMigrationStep

        public override int Version => 7;

        protected override async Task<bool> InternalExecuteAsync()
        {
            // A path qualifies when one of its segments is exactly Data. Excluding draft.json and
            // finished.json keeps files written by this step from being migrated again.
            var dataRecordPaths = FileStorage.GetFilesInRecursive(FileStorage.NativePath(string.Empty))
                .Where(path =>
                    path.Split(Path.DirectorySeparatorChar).Contains("Data") && 
                    path.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase) && 
                    !path.EndsWith("draft.json",  StringComparison.InvariantCultureIgnoreCase) && 
                    !path.EndsWith("finished.json",  StringComparison.InvariantCultureIgnoreCase)).ToList();

            if (!dataRecordPaths.Any())
            {
                return true;
            }

            var results = await  Task.WhenAll(
                    dataRecordPaths.Select(MigrateAppAsync))
                    .ConfigureAwait(false);

            var result = results.Max();
            // An Error returns false with nothing deleted, so record folders already written stay
            // next to the intact originals.
            if (result != MigrateResultEnum.Successful)
            {
                return result != MigrateResultEnum.Error;
            }

            
            foreach (var path in filePathsToDelete)
            {
                try
                {
                    // Deletion failures are ignored.
                    FileStorage.DeleteFile(path);
                }
                catch (Exception)
                {
                }
            }
            
            return result != MigrateResultEnum.Error;
        }

        private async Task<MigrateResultEnum> MigrateAppAsync(string jsonFilePath)
        {
            if (!jsonFilePath.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
            {
                //migration done anyway
                return MigrateResultEnum.NoChanges;
            }
            
            try
            {
                var jObject = await ReadJsonAsync<JObject>(jsonFilePath).ConfigureAwait(false);

                // A record without SendDate is reported as Error, which fails the whole step and
                // blocks every deletion.
                if (!jObject.HasProperty("SendDate"))
                {
                    return MigrateResultEnum.Error;
                }

                string newRecordDirectoryPath;
                // currentstate.json gets a fresh GUID as id and Metadata whose SendDate is null.
                // Every other file is handled as a finished record named by its own file name.
                if (jsonFilePath.EndsWith("currentstate.json",  StringComparison.InvariantCultureIgnoreCase))
                {
                    var recordId = Guid.NewGuid();
                    var sendDate = jObject.Property("SendDate")?.Value.ToString();
                    jObject.Remove("SendDate");
                    var metadata = new JObject
                    {
                        {"Id", recordId},
                        {"NamingIndex", null},
                        {"FirstModified",  sendDate},
                        {"LastModified", sendDate},
                        {"SendDate", null}
                    };
                    var metadataProperty = new JProperty("Metadata", metadata);

                    // AddFirst places Metadata ahead of the record's other properties.
                    jObject.AddFirst(metadataProperty);
                    
                    // For Root/App/Data/currentstate.json this gives
                    // Root/App/Data/DataRecords/<new guid>/draft.json.
                    newRecordDirectoryPath = Path.Combine(Path.GetDirectoryName(jsonFilePath), "DataRecords", recordId.ToString());
                    var newRecordFilePath = Path.Combine(newRecordDirectoryPath, "draft.json");

                    FileStorage.EnsureFolderExists(newRecordDirectoryPath);
                    await WriteJsonAsync(jObject, newRecordFilePath).ConfigureAwait(false);
                }
                else
                {
                    //finished
                    var recordId = Path.GetFileNameWithoutExtension(jsonFilePath);
                    // For Root/App/Data/abc.json the id is abc and the folder is
                    // Root/App/Data/DataRecords/abc.
                    newRecordDirectoryPath = Path.Combine(Path.GetDirectoryName(jsonFilePath), "DataRecords", recordId);
                    var newRecordDraftFilePath = Path.Combine(newRecordDirectoryPath, "draft.json");
                    var newRecordFilePath = Path.Combine(newRecordDirectoryPath, "finished.json");

                    FileStorage.EnsureFolderExists(newRecordDirectoryPath);
                    // finished.json is written before the object is changed, so it keeps the
                    // original content including SendDate; draft.json, written below, gets
                    // Metadata instead.
                    await WriteJsonAsync(jObject, newRecordFilePath).ConfigureAwait(false);

                    // Here Metadata keeps SendDate and also uses it for FirstModified and
                    // LastModified.
                    var sendDate = jObject.Property("SendDate")?.Value.ToString();
                    jObject.Remove("SendDate");
                    var metadata = new JObject
                    {
                        {"Id", recordId},
                        {"NamingIndex", null},
                        {"FirstModified",  sendDate},
                        {"LastModified", sendDate},
                        {"SendDate", sendDate}
                    };
                    var metadataProperty = new JProperty("Metadata", metadata);

                    jObject.AddFirst(metadataProperty);
                    await WriteJsonAsync(jObject, newRecordDraftFilePath).ConfigureAwait(false);
                }

                filePathsToDelete.Add(jsonFilePath);
                
                // Searches the object after Metadata was added; Metadata holds no FileId, so only
                // the record's own file references are found.
                var fileIdsRecursively = SearchAllFileIds(jObject);
                foreach (var fileId in fileIdsRecursively)
                {
                    // Each FileId is resolved against the JSON file's folder; ids with no file
                    // there are skipped without error.
                    var oldFilePath = Path.Combine(Path.GetDirectoryName(jsonFilePath), fileId);
                    if (!FileStorage.Exists(oldFilePath))
                    {
                        continue;
                    }

                    var newFilePath = Path.Combine(newRecordDirectoryPath, fileId);
                    var copyResult = FileStorage.TryCopy(oldFilePath, newFilePath, true);
                    if (!copyResult)
                    {
                        // Caught below, turning this record into Error; the JSON already written
                        // to the new folder stays.
                        throw new IOException($"could not copy {oldFilePath} to {newFilePath}");
                    }
                    
                    filePathsToDelete.Add(oldFilePath);
                }
                
            }
            catch (Exception exception)
            {
                Logger.Error(exception, new Dictionary<string, string> {{"migrationStep", Version.ToString()}});
                return MigrateResultEnum.Error;
            }

            return MigrateResultEnum.Successful;
        }

        /*
         * e.g "Value": {
    "$type": "GardeLor.App.Core.Sdk.DataRecords.DataValues.FilesValue, GardeLor.App.Core",
    "Value": [
      {
        "State": "Unchanged",
        "OriginalFileName": "Files/8e60ad1f-c296-48d0-8798-86ad5fb8730f.jpg",
        "NewFileName": "Files/8e60ad1f-c296-48d0-8798-86ad5fb8730f.jpg",
        "FileMetadata": {},
        "FileId": "f98fb062-2d58-45bf-89e9-fb9c77d9f5e3.jpg"
      }
    ]
  }
  
  search cascade:
  
  "FileId": string
  */
        private List<string> SearchAllFileIds(JToken jToken)
        {
            // Collects the value of every FileId property at any depth of nested arrays and
            // objects, in document order, keeping duplicates. A FileId value is not searched
            // further, and other tokens add nothing.
            var result = new List<string>();
            if (jToken is JArray jArray)
            {
                foreach (var token in jArray)
                {
                    result.AddRange(SearchAllFileIds(token));
                }
                return result;
            }
            
            if (!(jToken is JObject jObject))
            {
                return result;
            }
            
            foreach (var jProperty in jObject.Properties())
            {
                if (jProperty.Name == "FileId")
                {
                    result.Add(jProperty.Value.ToString());
                }
                else
                {
                    result.AddRange(SearchAllFileIds(jProperty.Value));
                }
            }

            return result;
        }
        #endregion
    }
}
