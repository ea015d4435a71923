/*
 * Contract that takes the system messages from a hello response, returns the active messages, and
 * marks a single message, by its Guid, as seen or hidden.
 */
using GardeLor.App.Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue
{
    public interface ISystemMessageService
    {
        Task SyncMessagesFromBackendAsync(IList<SystemMessage> helloResponseSystemMessages);
        Task<IList<SystemMessage>> GetActiveMessagesAsync();
        Task SetMessageSeenAsync(Guid messageId);
        Task HideMessageAsync(Guid activeMessageId);
    }
}
