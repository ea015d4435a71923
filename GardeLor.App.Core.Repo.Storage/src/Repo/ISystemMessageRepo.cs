/*
 * Declares storage of system messages: listing ids synchronously, loading all messages, saving,
 * updating and deleting one message, and marking one as shown or ignored by its id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Repo.Storage.Repo
{
    public interface ISystemMessageRepo
    {
        List<Guid> GetMessageIds();

        Task DeleteAsync(Guid messageId);

        Task SaveAsync(SystemMessage message);

        Task<List<SystemMessage>> GetAllMessagesAsync();

        Task SetMessageShownAsync(Guid messageId);

        Task SetMessageIgnoredAsync(Guid activeMessageId);

        Task UpdateExistingMessageAsync(SystemMessage updatedMessage);
    }
}
