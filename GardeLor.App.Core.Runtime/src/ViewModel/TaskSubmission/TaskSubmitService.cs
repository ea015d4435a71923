/*
 * Submits a record entry as a task by marking its local record for submission to the chosen
 * recipient, with an optional title. It does this through IDataRecordService, using the token
 * stored on the entry.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission {

    [Service(typeof(ITaskSubmitService), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class TaskSubmitService : ITaskSubmitService {
        private readonly IDataRecordService dataRecordService;

        public TaskSubmitService(IDataRecordService dataRecordService) {
            this.dataRecordService = dataRecordService;
        }

        /// <summary>
        /// A null LocalRecordId throws InvalidOperationException before the service is called. A
        /// null recordTitle is passed on unchanged.
        /// </summary>
        public Task SubmitAsync(ILocalRecordEntry recordEntry, TaskRecipient recipient, String? recordTitle = null) {
            if (recordEntry.LocalRecordId == null) {
                throw new InvalidOperationException();
            }

            var recordId = recordEntry.LocalRecordId.Value;
            var token = recordEntry.SmapToken;
            
            return this.dataRecordService.MarkForSubmissionAsync(token, recordId, recipient, recordTitle);
        }
    }
}
