/*
 * Classifies record entries as task, sent, pending, failed or draft. Each test returns false for
 * null, and the first matching case decides the result.
 */
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;

namespace GardeLor.App.Core.Services.DataRecords
{
	public static class RecordFilter
	{
		/// <summary>
		/// Shared by all callers; while it is true, IsDraft accepts only local entries assigned to
		/// this device.
		/// </summary>
		public static bool IsLocalOnlyFilterActive { get; set; } = true;

		/// <summary>
		/// An entry that has been sent or submitted without error is no longer a task. For example,
		/// SendDate set and HasError false gives false.
		/// </summary>
		public static bool IsTask(IDataRecordEntry e)
		{
			return e switch
			{
				null => false,
				_ when e.SendDate != null && !e.HasError => false,
				_ when e.SubmissionRequest != null && !e.HasError => false,
				_ => e.IsTask
			};
		}

		public static bool IsSuccessfulSent(IDataRecordEntry e)
		{
			return e switch
			{
				null => false,
				_ when e.SubmissionRequest?.SubmissionCompletedDate != null => true,
				_ when e.CompletedDate != null => true,
				_ => false
			};
		}

		/// <summary>
		/// When a submission request exists, completion of that request decides the result;
		/// otherwise a sent entry stays pending until CompletedDate is set.
		/// </summary>
		public static bool IsPending(IDataRecordEntry e)
		{
			return e switch
			{
				null => false,
				_ when e.HasError || e.HasSendError => false,
				_ when e.SubmissionRequest is not null => e.SubmissionRequest.SubmissionCompletedDate == null,
				_ => e.SendDate != null && e.CompletedDate == null
			};
		}

		public static bool IsFailed(IDataRecordEntry e)
		{
			return e switch
			{
				null => false,
				_ when e.CompletedDate is not null => false,
				_ when e.SendDate is not null => e.HasSendError,
				_ when e.SubmissionRequest is not null && e.SubmissionRequest.SubmissionCompletedDate is null => e.HasSendError,
				_ => false
			};
		}

		public static bool IsDraft(IDataRecordEntry e)
		{
			return e switch
			{
				null => false,
				_ when e.SubmissionRequest != null => false,
				_ when e.SendDate != null && !e.HasError => false,
				_ when e is not ILocalRecordEntry && IsLocalOnlyFilterActive => false,
				_ when e?.IsAssignedToThisDevice == false && IsLocalOnlyFilterActive => false,
				_ => e?.IsDraft ?? false,
			};
		}
	}
}
