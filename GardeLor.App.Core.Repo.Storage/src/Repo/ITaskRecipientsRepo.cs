/*
 * Declares asynchronous saving, reading and deleting of the task recipient list stored under one
 * token id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    public interface ITaskRecipientsRepo
    {
        Task SaveAsync(Guid tokenId, IEnumerable<TaskRecipient> taskRecipients);

        Task<IEnumerable<TaskRecipient>> ReadAsync(Guid tokenId);

        Task DeleteAsync(Guid tokenId);
    }
}
