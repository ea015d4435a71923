/*
 * Deletes one data record on the server and then locally. DoAsync loads the record header for the
 * job's token and record id, and requires it to be flagged deleted and to carry a server id. It
 * then calls the transfer manager with the token's version and only afterwards deletes the local
 * copy. A failed precondition throws InvalidOperationException, which the base class turns into
 * the Failed state.
 */
using System;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    #region using

    using System.Threading.Tasks;
    using GardeLor.App.Core.Model.Jobs;
    using GardeLor.App.Core.Platform.Contract;
    using GardeLor.App.Core.Repo.Transfer.Services;
    using GardeLor.App.Core.Shared.IoC;
    using Acr.UserDialogs;
    using GardeLor.App.Core.Shared.Ensure;
    using GardeLor.App.Core.Shared.Logging;
    using GardeLor.App.Core.Services.Queue.Scheduler;
    using GardeLor.App.Core.Services.Queue.SmapLifeCycle;

    #endregion

	[Service(typeof(IJobRunner), typeof(RecordDeleteJob), ServiceBehaviour.NewInstance)]
	public class RecordDeleteJobRunner : AbstractJobRunner<RecordDeleteJob>
    {
        private readonly IDataRecordService dataRecordService;
        private readonly ITransferManager transferManager;

        #region Constructors

        /// <summary>
        /// Takes the job as the base Job type. The null checks run only after the base constructor
        /// has already received the arguments.
        /// </summary>
        public RecordDeleteJobRunner(
            Job job,
            IUserDialogs userDialogs,
            IRuntimeSyncService runtimeSyncService,
            Queue queue,
            ISmapInfoService smapInfoService,
            ISmapLifecycleManager smapLifecycleManager, 
            ISmapPackageLoader smapPackageLoader,
            IDataRecordService dataRecordService,
            ITransferManager transferManager,
            ILogService logService)
            : base(job, userDialogs, runtimeSyncService, queue, smapInfoService, smapLifecycleManager, smapPackageLoader, logService)
        {
            if (job == null) throw new ArgumentNullException(nameof(job));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (runtimeSyncService == null) throw new ArgumentNullException(nameof(runtimeSyncService));
            if (queue == null) throw new ArgumentNullException(nameof(queue));
            if (smapInfoService == null) throw new ArgumentNullException(nameof(smapInfoService));
            if (smapLifecycleManager == null) throw new ArgumentNullException(nameof(smapLifecycleManager));
            if (smapPackageLoader == null) throw new ArgumentNullException(nameof(smapPackageLoader));
            if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
            if (transferManager == null) throw new ArgumentNullException(nameof(transferManager));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            this.dataRecordService = dataRecordService;
            this.transferManager = transferManager;
        }

        #endregion
        
        protected async override Task<JobResultEnum> DoAsync()
        {
            var header = await dataRecordService.GetHeaderAsync(this.job.Token, this.job.DataRecordId).ConfigureAwait(false);

            // Only records already marked deleted locally are sent for server deletion; any other
            // record makes the job fail.
            if (!header.IsDeleted)
            {
                throw new InvalidOperationException("DataRecord ist nicht als gelöscht markiert.");
            }

            // A record without a server id has nothing to delete on the server, so the job fails
            // instead of deleting only locally.
            if (header.ServerRecordId == null)
            {
                throw new InvalidOperationException("DataRecord hat keine ServerRecordId.");
            }

            var version = EnsureNotNull.For(() => this.job.Token.Version);
            // The server call gets the token id, the token's version and the server record id from
            // the header.
            await transferManager.DeleteRecordAsync(this.job.TokenId, version, header.ServerRecordId.Value).ConfigureAwait(false);

            // Reached only if the server delete returned without throwing. Otherwise the local
            // record stays, still marked deleted, and the job ends in Failed.
            await dataRecordService.DeleteAsync(this.job.Token, this.job.DataRecordId).ConfigureAwait(false);

            return JobResultEnum.Succeeded;
        }
    }
}
