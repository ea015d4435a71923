/*
 * Prepares task submission for a token and a data record, passes the local entry to a callback,
 * and returns a TaskSubmissionInitializer.InitializeResult.
 */
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public interface ITaskSubmissionInitializer
    {
        Task<TaskSubmissionInitializer.InitializeResult> InitAsync(Guid tokenId, Guid dataRecordId, Action<ILocalRecordEntry> recordEntryCallback);
    }
}
