/*
 * Records when a record was handed to a recipient and, once set, when that hand-off was completed.
 * The requested date and the recipient are fixed at construction, and a null recipient throws.
 */
using NodaTime;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    // ReSharper disable once InconsistentNaming
    public class DataRecordSubmissionRequest
    {
        public Instant SubmissionRequestedDate { get; }
        public Instant? SubmissionCompletedDate { get; set; }

        public TaskRecipient Recipient { get; }

        public DataRecordSubmissionRequest(Instant submissionRequestedDate, TaskRecipient recipient)
        {
            Recipient = recipient ?? throw new System.ArgumentNullException(nameof(recipient));

            SubmissionRequestedDate = submissionRequestedDate;
        }
    }
}
