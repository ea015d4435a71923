namespace GardeLor.App.Core.Services
{
	using System;
	using System.Collections.Concurrent;
	using System.Linq;
	using System.Threading.Tasks;
	using MvvmCross.Plugin.Messenger;
	using GardeLor.App.Core.Model.Jobs;
	using GardeLor.App.Core.Services.Queue.JobRunner;
	using GardeLor.App.Core.Services.Queue.Scheduler;
	using GardeLor.App.Core.Shared.Ensure;
	using GardeLor.App.Core.Shared.IoC;
	using GardeLor.App.Core.Shared.Messages;
	using static Shared.Localization.AppResources;

	/// <summary>
	/// 	The Service for interactions with the UploadCenter
	/// </summary>
	[Service(typeof(UploadCenterService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
	public class UploadCenterService
	{
		private readonly Queue.Scheduler.Queue queue;
		private readonly QueueManager queueManager;

		/// <summary>
		/// Per-token count of records reported complete since the last reset, e.g. three
		/// DataRecordCompleted events for one token give 3.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, int> LastCycleSuccessfulDataRecords =
			new ConcurrentDictionary<Guid, int>();

		private MvxSubscriptionToken queueStatusChangedMsgToken;

		public UploadCenterService(
			Queue.Scheduler.Queue queue,
			QueueManager queueManager,
			IDataRecordUploader dataRecordUploader,
			IMvxMessenger messenger
		)
		{
			this.queue = queue ?? throw new ArgumentNullException(nameof(queue));
			this.queueManager = queueManager ?? throw new ArgumentNullException(nameof(queueManager));
			if (dataRecordUploader is null)
				throw new ArgumentNullException(nameof(dataRecordUploader));
			if (messenger is null)
				throw new ArgumentNullException(nameof(messenger));
			// Both subscriptions live as long as this singleton; the token field keeps the
			// messenger subscription from being released.
			dataRecordUploader.DataRecordCompleted += OnDataRecordCompleted;
			queueStatusChangedMsgToken = messenger.SubscribeOnMainThread<QueueManagerStatusMessage>(HandleQueueRunState);
		}

		private void OnDataRecordCompleted(object sender, Guid tokenId)
		{
			// Adds 1 for a first completion, otherwise the stored count plus one.
			_ = LastCycleSuccessfulDataRecords.AddOrUpdate(
				tokenId,
				1,
				(_, count) => count += 1);
		}

		/// <summary>
		/// Clears every token's count when a status message arrives while the queue manager is
		/// active, so counts cover only the current run.
		/// </summary>
		private void HandleQueueRunState(QueueManagerStatusMessage queueManagerStatusMessage)
		{
			// reset only if now new session has started
			if (TransferInProgress)
			{
				LastCycleSuccessfulDataRecords.Clear();
			}
		}

		/// <summary>
		/// 	Gets a value indicating whether the UploadCenter currently actively uploads jobs
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the UploadCenter is currently uploading jobs; otherwise, <c>false</c>.
		/// </value>
		public bool TransferInProgress
		{
			get => queueManager.IsActive;
		}

		/// <summary>
		/// 	Synchronizations the with backend.
		/// </summary>
		/// <returns></returns>
		public Task SyncWithBackendAsync() => queueManager.ResetQueueAsync();

		/// <summary>
		/// 	Gets the amount of DataRecords that have been uploaded to the smapServer the last sync session (session = user taps smap logo to sync)
		/// </summary>
		/// <param name="smapTokenId">The smap token identifier.</param>
		/// <returns></returns>
		public int GetLastCycleSuccessfulDataRecordsCount(Guid smapTokenId)
		{
			// An unknown token leaves the out value at its default, so the result is 0.
			_ = LastCycleSuccessfulDataRecords.TryGetValue(
				smapTokenId,
				out var successfulDataRecordCount);
			return successfulDataRecordCount;
		}

		/// <summary>
		/// 	Resets the last count of successful data record count.
		/// </summary>
		/// <param name="smapTokenId">The smap token identifier.</param>
		public void ResetLastCycleSuccessfulDataRecordsCount(Guid smapTokenId)
		{
			_ = LastCycleSuccessfulDataRecords.TryRemove(smapTokenId, out _);
		}

		/// <summary>
		/// 	Gets the is loading update.
		/// </summary>
		/// <param name="smapTokenId">The smap token identifier.</param>
		/// <returns>True if a UpdateJob is currently awaiting or is being processed</returns>
		public async Task<bool> GetIsLoadingUpdateAsync(Guid smapTokenId)
		{
			var updateJobs = await queue.GetJobsForSmapTokenIdAsync<SmapUpdateJob>(smapTokenId).ConfigureAwait(false);

			// Jobs in any other state do not count as a pending update.
			return updateJobs.Any(job => job.State == Model.Job.JobStateEnum.Executing || job.State == Model.Job.JobStateEnum.Created);
		}
	}
}
