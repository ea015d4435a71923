/*
 * Reads SmapInfo records through ISmapInfoRepo, updates single fields on them, and announces each
 * real change with a SmapInfoMessage sent over the MvvmCross messenger. Every setter loads the
 * record by token id, returns quietly when it is missing or the value is unchanged, and otherwise
 * writes the field and publishes. Only the opened-by-user timestamp goes through SaveAsync before
 * publishing. The three task counts are set on the loaded object and published without any save
 * call here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Repo.Storage.Services {
    [Service(typeof(ISmapInfoService), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SmapInfoService : ISmapInfoService {
        private readonly IMvxMessenger messenger;
        private readonly ISmapInfoRepo smapInfoRepo;
        private readonly IClock clock;

        public SmapInfoService(IMvxMessenger messenger, ISmapInfoRepo smapInfoRepo, IClock clock) {
            this.smapInfoRepo = smapInfoRepo;
            this.clock = clock;
            this.messenger = messenger;
        }

        public Task<SmapInfo?> GetAsync(Guid tokenId) {
            return smapInfoRepo.GetAsync(tokenId);
        }

        public Task<IEnumerable<SmapInfo>> GetAllAsync() {
            return smapInfoRepo.GetAllAsync();
        }

        /// <summary>
        /// Loads every record and filters in memory. SingleOrDefault returns null when nothing
        /// matches, but throws if two or more records match the token id.
        /// </summary>
        public async Task<SmapInfo?> GetAlreadyInstalledAsync(Guid tokenId) {
            var smapInfos = await GetAllAsync().ConfigureAwait(false);
            return smapInfos.SingleOrDefault(info => info.TokenId == tokenId && info.IsDeleted == false && info.ActiveToken != null && !info.HasLicenceError);
        }

        public async Task SetWasAlreadyOpenedByUserAsync(Guid tokenId) {
            var smapInfo = await smapInfoRepo.GetAsync(tokenId).ConfigureAwait(false);

            // Returning early keeps the first opening time and avoids sending a second message for
            // a record already marked opened.
            if (smapInfo == null || smapInfo.WasAlreadyOpenedByUser) {
                return;
            }

            smapInfo.OpenedByUserOn = clock.Now();
            await SaveAndPublishMessageAsync(smapInfo).ConfigureAwait(false);
        }

        public async Task SetOpenServerTasksCountAsync(Guid tokenId, int openServerTasksCount) {
            var smapInfo = await smapInfoRepo.GetAsync(tokenId).ConfigureAwait(false);
            // Skipping an unchanged count means subscribers only hear of real changes. For
            // example, setting 3 when the count is already 3 sends nothing.
            if (smapInfo == null || smapInfo.OpenServerTasksCount == openServerTasksCount) {
                return;
            }

            smapInfo.OpenServerTasksCount = openServerTasksCount;
            PublishMessage(smapInfo);
        }

        public async Task SetOpenLocalTasksCountAsync(Guid tokenId, int openLocalTasksCount) {
            var smapInfo = await smapInfoRepo.GetAsync(tokenId).ConfigureAwait(false);
            if (smapInfo == null || smapInfo.OpenLocalTasksCount == openLocalTasksCount) {
                return;
            }

            smapInfo.OpenLocalTasksCount = openLocalTasksCount;
            PublishMessage(smapInfo);
        }

        public async Task SetLocalTasksCountAsync(Guid tokenId, int localTasksCount) {
            var smapInfo = await smapInfoRepo.GetAsync(tokenId).ConfigureAwait(false);
            if (smapInfo == null || smapInfo.LocalTasksCount == localTasksCount) {
                return;
            }

            smapInfo.LocalTasksCount = localTasksCount;
            PublishMessage(smapInfo);
        }

        /// <summary>
        /// The message carries only the token id and the change kind, so a subscriber must re-read
        /// the record to see the new values.
        /// </summary>
        private void PublishMessage(SmapInfo smapInfo, SmapInfoMessage.SmapInfoChangeEnum smapInfoChange = SmapInfoMessage.SmapInfoChangeEnum.Default) {
            this.messenger.Publish(new SmapInfoMessage(this, smapInfo.TokenId, smapInfoChange));
        }

        /// <summary>
        /// Saving before publishing lets a subscriber that reloads on the message read the stored
        /// value.
        /// </summary>
        private async Task SaveAndPublishMessageAsync(SmapInfo smapInfo, SmapInfoMessage.SmapInfoChangeEnum smapInfoChange = SmapInfoMessage.SmapInfoChangeEnum.Default) {
            await smapInfoRepo.SaveAsync().ConfigureAwait(false);
            PublishMessage(smapInfo, smapInfoChange);
        }
    }
}
