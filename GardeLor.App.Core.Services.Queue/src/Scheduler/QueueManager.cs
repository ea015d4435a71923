/*
 * Connects the queue to background processing. Whenever the queue reports an added job and the
 * runner is not running, QueueManager starts the background queue. ResetQueueAsync clears the
 * retry and sync state, enqueues a RuntimeSyncJob and starts processing.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Queue.Scheduler
{
	[Service(typeof(QueueManager))]
	public class QueueManager
	{
		private readonly Queue queue;

		private readonly IRuntimeSyncService runtimeSyncService;
		private readonly IBackgroundQueueStarter backgroundQueueStarter;

		public QueueManager(Queue queue, IQueueRunner queueRunner, IRuntimeSyncService runtimeSyncService, IBackgroundQueueStarter backgroundQueueStarter)
		{
			if (queue == null) throw new ArgumentNullException(nameof(queue));
			if (queueRunner == null) throw new ArgumentNullException(nameof(queueRunner));
			if (runtimeSyncService == null) throw new ArgumentNullException(nameof(runtimeSyncService));
			if (backgroundQueueStarter == null) throw new ArgumentNullException(nameof(backgroundQueueStarter));
			this.queue = queue;
			QueueRunner = queueRunner;
			this.runtimeSyncService = runtimeSyncService;
			this.backgroundQueueStarter = backgroundQueueStarter;
			// The subscription is made in the constructor, so new jobs start processing for as
			// long as this instance exists.
			this.queue.JobAdded += QueueJobAdded;
		}

		public IQueueRunner QueueRunner { get; }

		public bool IsActive => QueueRunner.IsActive;

		private void QueueJobAdded(Job obj)
		{
			if (!QueueRunner.IsRunning)
			{
				backgroundQueueStarter.Start();
			}
		}
	  
		public async Task ResetQueueAsync()
		{
			await QueueRunner.ResetRetryJobStatesAsync().ConfigureAwait(false);
			runtimeSyncService.ResetSyncState();
			// AddJobAsync skips this job if a RuntimeSyncJob is already Created or Executing, and
			// JobAdded is not raised then. The explicit Start below still runs, so processing
			// resumes even in that case.
			await queue.AddJobAsync(new RuntimeSyncJob()).ConfigureAwait(false);
		
			backgroundQueueStarter.Start();
		}
   }
}
