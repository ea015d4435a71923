/*
 * Keeps the task recipients of each token as one JSON file, whose path is derived from the token
 * id, through the shared IO base class helpers. Saving, reading and deleting all resolve the same
 * path through StorageFolders.GetTaskRecipientsFile. What SaveAsync writes for a token is
 * therefore what ReadAsync reads back and what DeleteAsync removes.
 */
using MvvmCross.Plugin.File;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Repo.Storage.Services;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    [Service(typeof(ITaskRecipientsRepo))]
    public class TaskRecipientsRepo : AbstractIoRepoBase, ITaskRecipientsRepo
    {
        public TaskRecipientsRepo(IMvxFileStore fileStorage, IMvxFileStoreAsync fileStorageAsync, IJSONFileValidator jsonFileValidator, ILogService logService)
            : base(fileStorage, fileStorageAsync, jsonFileValidator, logService)
        {
        }

        /// <summary>
        /// A null collection is rejected, while an empty one is written like any other list for the
        /// token.
        /// </summary>
        public Task SaveAsync(Guid tokenId, IEnumerable<TaskRecipient> taskRecipients)
        {
            if (taskRecipients == null)
            {
                throw new System.ArgumentNullException(nameof(taskRecipients));
            }

            var fileName = StorageFolders.GetTaskRecipientsFile(tokenId);
            return this.WriteJsonAsync(taskRecipients, fileName, true);
        }

        /// <summary>
        /// Returns whatever the base JSON reader yields for the token's file, deserialized as a
        /// sequence of recipients.
        /// </summary>
        public Task<IEnumerable<TaskRecipient>> ReadAsync(Guid tokenId)
        {
            var fileName = StorageFolders.GetTaskRecipientsFile(tokenId);
            return this.ReadJsonAsync<IEnumerable<TaskRecipient>>(fileName);
        }

        public Task DeleteAsync(Guid tokenId)
        {
            var fileName = StorageFolders.GetTaskRecipientsFile(tokenId);
            return this.DeleteFileAsync(fileName);
        }
    }
}
