/*
 * Submits a local record entry to a task recipient; recordTitle is optional and defaults to null.
 */
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public interface ITaskSubmitService
    {
        Task SubmitAsync(ILocalRecordEntry smapToken, TaskRecipient recipient, string recordTitle = null);
    }
}
