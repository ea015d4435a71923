/*
 * Keeps the locally stored system messages in line with the list from a hello response, and picks
 * which stored messages to show. Syncing saves unknown ids, updates known ones and deletes stored
 * ids the server no longer sends. A message is active until it is ignored, and it is hidden for
 * the rest of the local day once it has been shown. SetMessageSeenAsync and HideMessageAsync set
 * the state that the active filter reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.Queue
{
    [Service(typeof(ISystemMessageService), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SystemMessageService : ISystemMessageService
    {
        private readonly ISystemMessageRepo messageRepo;
        private readonly IDateTimeZoneProvider dateTimeZoneProvider;
        private readonly ILocalClock localClock;

        public SystemMessageService(ISystemMessageRepo messageRepo, IDateTimeZoneProvider dateTimeZoneProvider, ILocalClock localClock)
        {
            this.messageRepo = messageRepo ?? throw new ArgumentNullException(nameof(messageRepo));
            this.dateTimeZoneProvider = dateTimeZoneProvider ?? throw new ArgumentNullException(nameof(dateTimeZoneProvider));
            this.localClock = localClock ?? throw new ArgumentNullException(nameof(localClock));
        }

        public async Task SyncMessagesFromBackendAsync(IList<SystemMessage> helloResponseSystemMessages)
        {
            if (helloResponseSystemMessages == null) throw new ArgumentNullException(nameof(helloResponseSystemMessages));

            // The id snapshot is taken before any writes, so every pass classifies against the
            // pre-sync state. A message saved in the first pass is therefore not updated again in
            // the second. Duplicate ids in the input are each saved or updated.
            var knownMessageIds = this.messageRepo.GetMessageIds();
            
            //Save new messages
            var newMessages = helloResponseSystemMessages.Where(m => !knownMessageIds.Contains(m.MessageId));
            foreach (var newMessage in newMessages) 
                await messageRepo.SaveAsync(newMessage).ConfigureAwait(false);

            //Replace existing ones
            var existingMessages = helloResponseSystemMessages.Where(m => knownMessageIds.Contains(m.MessageId));
            foreach (var existingMessage in existingMessages) 
                await messageRepo.UpdateExistingMessageAsync(existingMessage).ConfigureAwait(false);

            //Delete outdated ones
            var serverMessageIds = helloResponseSystemMessages.Select(m => m.MessageId);
            // Example: with stored {A, B} and server {B, C}, C is saved, B is updated and A is
            // deleted. An empty server list deletes every stored message.
            var messagesIdsShouldDelete = knownMessageIds.Where(m => !serverMessageIds.Contains(m));
            foreach (var messageIdToDelete in messagesIdsShouldDelete)
                await messageRepo.DeleteAsync(messageIdToDelete).ConfigureAwait(false);
        }

        public async Task<IList<SystemMessage>> GetActiveMessagesAsync() 
        {
            // LastShown is converted to the local zone before its date is compared. Example: shown
            // yesterday at 23:00 makes the message active again today, while shown today at 08:00
            // hides it until tomorrow. A message that was never shown is active.
            return (await this.messageRepo.GetAllMessagesAsync().ConfigureAwait(false))
                   .Where(m => !m.UserWantsToIgnore
                               && (!m.LastShown.HasValue || m.LastShown.Value.InZone(this.dateTimeZoneProvider.LocalTimezone()).Date < localClock.LocalNow.Date))
                   .ToList();
        }

        /// <summary>
        /// Recording the show hides the message from GetActiveMessagesAsync until the next local
        /// date.
        /// </summary>
        public async Task SetMessageSeenAsync(Guid messageId)
        {
            await messageRepo.SetMessageShownAsync(messageId).ConfigureAwait(false);
        }

        /// <summary>
        /// An ignored message is left out of the active list whatever its LastShown.
        /// </summary>
        public async Task HideMessageAsync(Guid activeMessageId)
        {
            await messageRepo.SetMessageIgnoredAsync(activeMessageId).ConfigureAwait(false);

        }
    }
}
