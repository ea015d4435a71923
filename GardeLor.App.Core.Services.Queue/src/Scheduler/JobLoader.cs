/*
 * Builds the job list for the scheduler queue from stored data records. GetRecordDescriptorsAsync
 * pairs each record id with its version token for every smap that is neither preview nor deleted.
 * DetermineJobForRecordAsync then turns each record into a delete job, an upload job or null, and
 * GetJobsAsync drops the nulls. The checks run in a fixed order, and one of them deletes old
 * completed records as a side effect, so loading jobs can also change storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.Queue.Scheduler
{
	[Service(typeof(IJobLoader))]
	public class JobLoader : IJobLoader
	{
		/// <summary>
		/// 720 hours is 30 days.
		/// </summary>
		public const int FinishedRecordsDeleteDelayInHours = 720;

		private readonly IDataRecordService dataRecordService;
		private readonly ISmapPackageRepo smapPackageRepo;
		private readonly ISmapInfoService smapInfoService;
		private readonly ILogService logService;
		private readonly IRuntimeInitializer runtimeInitializer;
		private readonly IClock clock;

		public JobLoader(IDataRecordService dataRecordService, ISmapPackageRepo smapPackageRepo, ISmapInfoService smapInfoService, ILogService logService, IRuntimeInitializer runtimeInitializer, IClock clock)
		{
			if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
			if (smapPackageRepo == null) throw new ArgumentNullException(nameof(smapPackageRepo));
			if (smapInfoService == null) throw new ArgumentNullException(nameof(smapInfoService));
			if (logService == null) throw new ArgumentNullException(nameof(logService));
			if (runtimeInitializer == null) throw new ArgumentNullException(nameof(runtimeInitializer));
			if (clock == null) throw new ArgumentNullException(nameof(clock));

			this.dataRecordService = dataRecordService;
			this.smapPackageRepo = smapPackageRepo;
			this.smapInfoService = smapInfoService;
			this.logService = logService;
			this.runtimeInitializer = runtimeInitializer;
			this.clock = clock;
		}

		public async Task<IReadOnlyList<Job>> GetJobsAsync()
		{
			// The descriptor sequence is lazy, so the token and record-id lookups run only while
			// this Select enumerates it. OfType<Job> removes the null results, which stand for
			// records that need no job.
			IReadOnlyList<Job> jobs = (await (await GetRecordDescriptorsAsync().ConfigureAwait(false)).Select(DetermineJobForRecordAsync).WhenAll().ConfigureAwait(false))
				.OfType<Job>().ToList();
			return jobs;
		}

		/// <summary>
		/// The order of the checks matters. Deletion is tested before completion, and expired
		/// completed records are deleted before the plain completed check, which would otherwise
		/// return null and leave them in storage.
		/// </summary>
		private async Task<Job> DetermineJobForRecordAsync(DataRecordDescriptor dataRecordDescriptor)
		{
			(TokenDescriptor token, Guid recordId) = dataRecordDescriptor;
			DataRecordHeader record;
			try
			{
				record = await dataRecordService.GetHeaderAsync(token, recordId).ConfigureAwait(false);
			}
			catch (SmapDataRecordNotFoundException e)
			{
				logService.Error(e);
				return null;
			}

			//Jobs for deletions
			if (record.IsDeleted)
			{
				return new RecordDeleteJob(token, recordId);
			}
			// This returns true only after it has deleted the record, and no job is created in
			// that case.
			if (await DeleteCompletedAfterDelayAsync(dataRecordDescriptor, record).ConfigureAwait(false))
			{
				return null;
			}

			//Return null if the record is completed
			if (record.CompletedDate != null)
			{
				return null;
			}

			//server runtimeinstance changed, but the record is linked, so we should not take it - it will be reallocated in the sync
			if (record.ServerRecordId != null)
			{
				if (record.IsRemovedFromServer && record.IsDraft)
				{
					logService.Error(new InvalidOperationException("draft is set to RemovedFromServer, what is not expected"));
					return null;
				}

				// The runtime id is fetched only for linked records.
				Guid runtimeId = await runtimeInitializer.GetOrCreateRuntimeIdAsync().ConfigureAwait(false);
				if (record.RuntimeInstanceId != runtimeId)
				{
					return null;
				}
			}
			//Jobs for unprocessed (Created) records
			if (record.SendDate == null && (record.SubmissionRequest == null || record.SubmissionRequest.SubmissionCompletedDate != null))
			{
				return null;
			}
			return CreateDataSendJobFromState(dataRecordDescriptor, record);
		}

		private static UploadDataRecordJob CreateDataSendJobFromState(DataRecordDescriptor dataRecordDescriptor, DataRecordHeader record)
		{
			// Validation or send errors put the job straight into the Failed state rather than
			// Created.
			return new UploadDataRecordJob(dataRecordDescriptor.Token, dataRecordDescriptor.Id)
			{
				State = (record.ValidationErrors != null || record.HasSendError) ? JobStateEnum.Failed : JobStateEnum.Created
			};
		}

		/// <summary>
		/// The record is kept while CompletedDate plus 720 hours is at or after now. A record
		/// completed 29 days ago (696 h) is kept, and one completed 31 days ago (744 h) is deleted.
		/// Records with no completion date are never deleted here.
		/// </summary>
		private async Task<bool> DeleteCompletedAfterDelayAsync(DataRecordDescriptor dataRecordDescriptor, DataRecordHeader record)
		{
			if (record.CompletedDate == null)
			{
				return false;
			}
			var delay = Duration.FromHours(FinishedRecordsDeleteDelayInHours);
			if (record.CompletedDate.Value.Plus(delay) >= clock.Now())
			{
				return false;
			}

			await dataRecordService.DeleteAsync(dataRecordDescriptor.Token, dataRecordDescriptor.Id).ConfigureAwait(false);
			return true;
		}

		/// <summary>
		/// The deferred SelectMany chain means the repository calls happen each time the result is
		/// enumerated.
		/// </summary>
		private async Task<IEnumerable<DataRecordDescriptor>> GetRecordDescriptorsAsync()
		{
			IEnumerable<SmapInfo> smapInfos = await smapInfoService.GetAllAsync().ConfigureAwait(false);
			IEnumerable<TokenDescriptor> tokens = smapInfos.Where(s => !s.IsPreview).Where(s => !s.IsDeleted).Select(s => s.TokenId).SelectMany(id => smapPackageRepo.GetAllVersionTokensInFolder(id, false));
			IEnumerable<DataRecordDescriptor> dataRecords = tokens.SelectMany(t => dataRecordService.GetRecordIdsForVersion(t), (t, i) => new DataRecordDescriptor(t, i));
			return dataRecords;
		}

		private class DataRecordDescriptor
		{
			public DataRecordDescriptor(TokenDescriptor token, Guid id)
			{
				Token = token;
				Id = id;
			}

			public Guid Id { get; }
			public TokenDescriptor Token { get; }

			/// <summary>
			/// This lets the descriptor be split into a tuple, as DetermineJobForRecordAsync does.
			/// </summary>
			public void Deconstruct(out TokenDescriptor token, out Guid recordId)
			{
				recordId = Id;
				token = Token;
			}
		}
	}
}
