/*
 * Holds the app's in-memory job list as a singleton and fills it on first use from IJobLoader.
 * Every public read or write first awaits EnsureInitializedAsync, then touches the list only under
 * jobListLock. The queue subscribes to each job's state changes, and each change goes out as a
 * JobChangeMessage through the messenger. A change to Finished also raises JobFinished.
 * AddJobAsync raises JobAdded, which lets other services react to new work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Services.Queue.Scheduler
{


	[Service(typeof(Queue), ServiceBehaviour.Singleton)]
	public class Queue
	{
		private readonly object jobListLock = new object();
		private readonly IMvxMessenger messenger;
		private readonly List<Job> jobs = new List<Job>();
		private readonly IJobLoader jobLoader;

		public Queue(IMvxMessenger messenger, IJobLoader jobLoader)
		{
			if (messenger == null) throw new ArgumentNullException(nameof(messenger));
			if (jobLoader == null) throw new ArgumentNullException(nameof(jobLoader));
			this.messenger = messenger;
			this.jobLoader = jobLoader;
		}
		/// <summary>
		/// The flag is set only after the loaded jobs are in the list, so the unlocked fast-path
		/// check never sees a half-filled list.
		/// </summary>
		public bool IsInitialized { get; private set; } = false;

		public async Task<List<TJobType>> GetJobsOfTypeAsync<TJobType>()
		{
			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				return jobs.OrderByDescending(j => j.Priority).OfType<TJobType>().ToList();
			}
		}

		public async Task<List<Job>> GetJobsOfStateAsync(JobStateEnum state)
		{
			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				return jobs.Where(j => j.State == state).OrderByDescending(j => j.Priority).ToList();
			}
		}

		/// <summary>
		/// Unlike the other getters, this one does not order the results by priority.
		/// </summary>
		public async Task<List<TJobType>> GetJobsForSmapTokenIdAsync<TJobType>(Guid smapTokenId) where TJobType : Job, ITokenRelevantJob
		{
			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				return jobs.OfType<TJobType>().Where(j => j.TokenId == smapTokenId).ToList();
			}
		}

		public async Task<Job> GetJobAsync(Guid id)
		{
			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				// SingleOrDefault throws if two jobs share an id.
				return jobs.SingleOrDefault(j => j.JobId == id);
			}
		}

		public async Task RemoveJobAsync(Job job)
		{
			if (job == null) throw new ArgumentNullException(nameof(job));
			// State is set and the handler detached before removal, so the Removed change raises
			// no further messages from this queue.
			job.State = JobStateEnum.Removed;
			job.JobStateChanged -= JobOnJobStateChanged;

			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				jobs.Remove(job);
			}
		}

		/// <summary>
		/// This uses double-checked initialization. The flag is tested again inside the critical
		/// section, so concurrent callers load only once. If the loader throws, the flag stays
		/// false and the next call retries.
		/// </summary>
		private async Task EnsureInitializedAsync()
		{
			if (IsInitialized)
			{
				return;
			}

			using (await CriticalSection.CreateAsync(this).ConfigureAwait(false))
			{
				if (IsInitialized)
				{
					return;
				}

				IReadOnlyList<Job> initialJobs = await jobLoader.GetJobsAsync().ConfigureAwait(false);
				foreach (Job job in initialJobs)
				{
					// Handlers are attached before the jobs become visible in the list.
					job.JobStateChanged += JobOnJobStateChanged;
				}
				lock (jobListLock)
				{
					jobs.AddRange(initialJobs);
				}
				IsInitialized = true;
				OnJobsInitialized();
			}
		}

		public async Task AddJobAsync(Job job)
		{
			if (job == null) throw new ArgumentNullException(nameof(job));

			await EnsureInitializedAsync().ConfigureAwait(false);
			lock (jobListLock)
			{
				//Check for already existing GardeLorCoreLogic jobs
				if (!(job is CleanUpJob || job is RuntimeSyncJob) || !jobs.Any(j => j.GetType() == job.GetType() && ((j.State==JobStateEnum.Created || j.State==JobStateEnum.Executing))))
				{
					job.JobStateChanged += JobOnJobStateChanged;
					jobs.Add(job);
				}
				else
				{
					return;
				}
			}

			// Notifications are raised outside the lock, so handlers may call back into the queue.
			OnJobChanged(job);
			OnJobAdded(job);
		}

		private void JobOnJobStateChanged(object sender, Job.JobStateChangedEventHandlerArgs args)
		{
			if (!(sender is Job job))
			{
				// The exception is thrown when the sender is not a Job.
				throw new ArgumentException("Only the Job should Event a state change");
			}
			OnJobChanged(job);
		}


		public event Action<Job> JobAdded;
		public event Action<Job> JobFinished;

		private void OnJobAdded(Job obj)
		{
			JobAdded?.Invoke(obj);
		}

		internal void OnJobChanged(Job job)
		{
			ITokenRelevantJob tokenRelevantJob = job as ITokenRelevantJob;
			// TokenId is null for jobs that are not ITokenRelevantJob.
			messenger.Publish(new JobChangeMessage(this, job.GetType(), job.JobId, job.State, tokenRelevantJob?.TokenId));
			if (job.State == JobStateEnum.Finished)
			{
				JobFinished?.Invoke(job);
			}
		}

		private void OnJobsInitialized()
		{
			messenger.Publish(new JobListInitializedMessage(this));
		}
	}
}
