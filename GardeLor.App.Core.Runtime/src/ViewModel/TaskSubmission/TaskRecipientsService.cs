/*
 * Keeps a local store of task recipients per token id in step with the server. UpdateAsync fetches
 * the list through the transfer manager and saves it to the repo. GetAsync reads only from the
 * repo. A missing or unreadable stored list is turned into InsufficientPermissionsException.
 * CanGetAsync turns that exception into false, and UpdateAndGetAsync chains a refresh with a read.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared.Exception;
using System.Collections.Generic;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    [Service(typeof(ITaskRecipientsService), ServiceBehaviour.Singleton)]
    public class TaskRecipientsService : ITaskRecipientsService
    {
        private readonly ITransferManager transferManager;
        private readonly ITaskRecipientsRepo taskRecipientsRepo;

        public TaskRecipientsService(ITransferManager transferManager, ITaskRecipientsRepo taskRecipientsRepo)
        {
            this.transferManager = transferManager.EnsureNotNull(nameof(transferManager));
            this.taskRecipientsRepo = taskRecipientsRepo.EnsureNotNull(nameof(taskRecipientsRepo));
        }

        public async Task UpdateAsync(Guid tokenId)
        {
            try
            {
                var recipients = await transferManager.GetTaskRecipientsForTokenIdAsync(tokenId).ConfigureAwait(false);
                await taskRecipientsRepo.SaveAsync(tokenId, recipients).ConfigureAwait(false);
            }
            catch (InsufficientPermissionsException)
            {
                // Losing permission removes the stored list for this token, so later reads through
                // GetAsync hit the null path.
                await taskRecipientsRepo.DeleteAsync(tokenId).ConfigureAwait(false);
            }
            catch (Exception exception) when (exception is SmapConnectionException
                                              || exception is SmapServerException)
            {
                // For best UX, do not display the error.
            }
        }

        public Task ClearAsync(Guid tokenId)
        {
            return taskRecipientsRepo.DeleteAsync(tokenId);
        }

        /// <summary>
        /// Because UpdateAsync swallows connection and server errors, this can still return an
        /// older stored list. It throws only when the read itself finds nothing usable.
        /// </summary>
        public async Task<IEnumerable<TaskRecipient>> UpdateAndGetAsync(Guid tokenId)
        {
            await UpdateAsync(tokenId).ConfigureAwait(false);
            return await GetAsync(tokenId).ConfigureAwait(false);
        }

        public async Task<IEnumerable<TaskRecipient>> GetAsync(Guid tokenId)
        {
            IEnumerable<TaskRecipient> taskRecipients;
            try
            {
                taskRecipients = await taskRecipientsRepo.ReadAsync(tokenId).ConfigureAwait(false);
            }
            catch (JsonException)
            {
                taskRecipients = null;
            }

            return taskRecipients ?? throw new InsufficientPermissionsException();
        }

        /// <summary>
        /// Only InsufficientPermissionsException becomes false. Any other exception from the read
        /// propagates to the caller.
        /// </summary>
        public async Task<bool> CanGetAsync(Guid tokenId)
        {
            try
            {
                await GetAsync(tokenId);
                return true;
            }
            catch (InsufficientPermissionsException)
            {
                return false;
            }
        }
    }
}
