/*
 * Prepares a record entry for handing on as a task and reports the outcome as an InitializeResult.
 * It loads the local-only entry for the token and record, rejects it if its values are faulty,
 * passes it to the caller's callback, then refreshes the recipient list. Failures come back as an
 * error value rather than an exception. The one exception is a missing local entry, which throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared.Exception;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission {
    [Service(typeof(ITaskSubmissionInitializer), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class TaskSubmissionInitializer : ITaskSubmissionInitializer {
        private readonly ILogService logService;
        private readonly IRecordEntryService recordEntryService;
        private readonly ITaskRecipientsService taskRecipientsService;
        private readonly IDataRecordInspector dataRecordInspector;
        
        public TaskSubmissionInitializer(
            ILogService logService, 
            IRecordEntryService recordEntryService, 
            ITaskRecipientsService taskRecipientsService, 
            IDataRecordInspector dataRecordInspector
        )
        {
            this.logService = logService;
            this.recordEntryService = recordEntryService;
            this.taskRecipientsService = taskRecipientsService;
            this.dataRecordInspector = dataRecordInspector;
        }
        
        /// <summary>
        /// The faulty-value check runs before the callback, so a faulty entry never reaches the
        /// caller. An entry that passes is handed over even if the recipient step then fails. A
        /// result whose Error is null means success.
        /// </summary>
        public async Task<InitializeResult> InitAsync(Guid tokenId, Guid dataRecordId, Action<ILocalRecordEntry> recordEntryCallback) {
            // This sits outside the try block, so a missing local entry escapes InitAsync as
            // InvalidOperationException instead of becoming an error result.
            ILocalRecordEntry recordEntry = 
                await this.recordEntryService.GetLocalOnlyEntryAsync(tokenId, dataRecordId) ??
                throw new InvalidOperationException();

            // The check uses the entry's own SmapToken, not the tokenId argument.
            if (await this.dataRecordInspector
                    .HasFaultyValuesAsync(recordEntry.SmapToken, dataRecordId)) {
                return new InitializeResult {
                    Error = InitializeErrorEnum.FaultyValue,
                };
            }
            
            recordEntryCallback(recordEntry);

            try {
                // The recipient list is refreshed for the token, and an empty result maps to
                // NoRecipient.
                if (!(await this.taskRecipientsService.UpdateAndGetAsync(tokenId)).Any()) {
                    return new InitializeResult {
                        Error = InitializeErrorEnum.NoRecipient,
                    };
                }

                return new InitializeResult();
            }
            catch (InsufficientPermissionsException) {
                return new InitializeResult {
                    Error = InitializeErrorEnum.NoPermission,
                };
            }
            catch (Exception ex) {
                this.logService.Error(ex);
                
                return new InitializeResult { Error = InitializeErrorEnum.Default };
            }
        }

        /// <summary>
        /// Error stays null on success, so callers test it against null rather than against an enum
        /// value.
        /// </summary>
        public class InitializeResult {
            public InitializeErrorEnum? Error { get; set; }
        }

        public enum InitializeErrorEnum {
            /// <summary>
            /// Default is used for unexpected failures.
            /// </summary>
            Default,
            FaultyValue,
            NoPermission,
            NoRecipient,
        }
    }
}
