namespace GardeLor.App.Core.Platform.Contract
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using EventArgs;
    using NodaTime;
    using Model;
    using Model.Data;
    using Model.Data.DataRecord;
    using Model.Data.DataRecord.Error;
    using Model.SmapToken;
    using Shared.Exception;

    #endregion

    /// <summary>
    /// A service which manages data records and provides CRUD and status information
    /// Access is token driven, so the responsible token is required for all methods.
    /// </summary>
    public interface IDataRecordService
    {
        /// <summary>
        /// Marks the record with the given recordId as DeletedAtServer.
        /// (=> sets Status to DeletedAtServer, modification time and set remote data record state to
        /// "deleted") and notifies that the record has changed (since the status has been
        /// changed).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The record id.</param>
        Task MarkAsDeletedAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Gets the header of the record with the given recordId.
        /// Use one of the Update methods to alter data.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The identifier.</param>
        /// <returns>
        /// Task with a DataRecord as the result. null, if no record with the given id was found.
        /// </returns>
        Task<DataRecord> GetAsync(TokenDescriptor token, Guid recordId);

        /// <summary>
        /// Gets the record with the given recordId to be changed (the uploader reads the record it
        /// uploads through it, with forUpload true).
        /// </summary>
        /// <returns>null, if no record with the given id was found.</returns>
        Task<DataRecord> GetEditableDataRecordAsync(TokenDescriptor token, Guid recordId, bool forUpload);


        /// <summary>
        /// Marks the record as income since the server has removed it. If the user has already changed something locally
        /// the state will be set only  if the record is not already marked for deleted on the
        /// server.
        /// (=> sets Status to IncomeToPhone or MarkedForSend (in state only update needed - see
        /// UpdateFromServerAsync), modification time and set remote data record state to
        /// "removed") and notifies that the record has changed (since the status has been
        /// changed) if state has been changed.
        /// </summary>		
        /// <param name="token">The token.</param>
        /// <param name="recordId">The record identifier.</param>
        /// <returns>Updated record header</returns>	
        Task<DataRecord> MarkAsRemovedFromServerAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Event which is raised when a records has changed (either create or save) to notify viewmodels with the
        /// same tokenId
        /// </summary>
        event Func<RecordChangedEventArg, Task> RecordChanged;


        /// <summary>
        /// Gets the header of the record with the given recordId.
        /// Use one of the Update methods to alter data.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <returns>
        /// Task with a DataRecord as the result. null, if no record with the given id was found.
        /// </returns>
        Task<DataRecordHeader> GetHeaderAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Gets all record ids which are suitable for this token version.
        ///  Attention: Provisioned tasks are also included.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>List of Guid indicating the record internal IDs, ordered last created first.</returns>
        IEnumerable<Guid> GetRecordIdsForVersion(TokenDescriptor token);


        /// <summary>
        /// Updates the record specified by recordId with the given data.
        /// NOTE: This method does not check whether the data is valid!
        /// (=> sets modification time
        /// and set remote data record state to "updated") and notifies that the record has changed (since the data has been
        /// changed).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <param name="recordData">The record data.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> UpdateContentAsync(
            TokenDescriptor token,
            Guid recordId,
            List<IDataField> recordData);


        /// <summary>
        /// Updates the record specified by recordId with the given serverState. This method is used
        /// to update the record if it has been found on the server.
        /// (=> sets modification time and set remote data record state to
        /// given state (so no notification is raised since no change takes place).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <param name="serverDataRecordState">State of the server data record.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> UpdateFromServerAsync(
            TokenDescriptor token,
            Guid recordId,
            ServerDataRecordState serverDataRecordState);


        /// <summary>
        /// Updates the record (usually called after a successful upload) which is specified by
        /// recordId with the given serverState.
        /// The record header is assigned to the given state and a update event is raised.
        /// (=> sets modification time
        /// and set remote data record state to given state,  and notifies that the record has
        /// changed (since the status has been changed).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <param name="serverDataRecordState">State of the server data record.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> UpdateAfterUploadAsync(
            TokenDescriptor token,
            Guid recordId,
            ServerDataRecordState serverDataRecordState);


        /// <summary>
        /// Updates the record to the MarkedForSend state with the given data.
        /// (=>sets Status to MarkedForSend, modification time
        /// and set remote data record state to "updated") and notifies that the record has changed (since the status has been
        /// changed).
        /// so it should be signed before by the protocol
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <param name="recordData">The record data.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> MarkForSendAsync(
            TokenDescriptor token,
            Guid recordId,
            List<IDataField> recordData);


        /// <summary>
        /// Marks the record for Submission
        /// (=> sets modification time, set remote data record state
        /// to "updated" and set DataRecord.State to DataRecordState.Submission)
        /// and notifies that the record has changed (since the data has been changed).
        /// </summary>
        /// <param name="token">The smap token.</param>
        /// <param name="recordId">The record id.</param>
        /// <param name="recipient">The recipient.</param>
        /// <param name="newTitle">The new record title, default is Null which takes the orginal title</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> MarkForSubmissionAsync(TokenDescriptor token, Guid recordId, TaskRecipient recipient,
            string newTitle = null);


        /// <summary>
        /// Completes the submission: (a) inserts the submission history, (b) reset the remote data record state
        /// (otherwise it might be sent as "uploading form") and (c) deletes the submission meta data.
        /// (=> sets Status to ClosedByServer, modification time,
        /// removes submission information, set record state to Read, and notifies that
        /// the record has changed (since the data has been changed).
        /// </summary>
        /// <param name="token">The smap token.</param>
        /// <param name="recordId">The record id.</param>
        /// <param name="submissionCompletedDate">The submission completed date.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> CompleteSubmissionAsync(TokenDescriptor token, Guid recordId,
            Instant submissionCompletedDate);


        /// <summary>
        /// Removes the submission information (cancelling the submit against the server)
        /// (=> sets modification time,  submission meta data is removed, record state
        /// is set to DataRecordState.read, sets Status to MarkedForSend
        /// and notifies that the record has changed (since the status has been changed)
        /// because the submission has been removed from this device (but it will be resend).
        /// </summary>
        /// <param name="token">The smap token.</param>
        /// <param name="recordId">The record id.</param>
        /// <returns>Updated record header</returns>
        Task<DataRecord> RemoveSubmissionAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Creates a data record from the server data.
        /// </summary>
        /// <param name="smapToken">The smap token.</param>
        /// <param name="serverRecordId">The server record id.</param>
        /// <param name="serverDataRecord">The server data record.</param> 
        /// <param name="serverDataRecordState">State of the server data record.</param>
        /// <returns></returns>
        Task<DataRecord> CreateFromServerAsync(TokenDescriptor smapToken,
            Guid serverRecordId,
            ServerDataRecord serverDataRecord,
            ServerDataRecordState serverDataRecordState);


        /// <summary>
        /// Deletes the record from the device with the given recordId. Usually used after the record
        /// has been deleted (=removed from List) and also removed from the server.
        /// Raises the event {see cref="RecordChanged" />} with the kind 'delete', without the
        /// optional DataRecord object.
        /// (=>completely removes the record).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        Task DeleteAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Adds a validation error to the records Error-List (Cumulative) with the given list of
        /// validation errors.
        /// (=> sets status to "InvalidForSend" and sets modification time
        /// and add the given errors to the Errors list (overwrite existing ones)).
        /// Raises the event {see cref="RecordChanged" />} with the kind 'modify' and a flag for
        /// the header of the status validation error.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The recordId.</param>
        /// <param name="validationErrors">The validation errors.</param>
        Task SetValidationErrorAsync(TokenDescriptor token, Guid recordId, List<Shared.Exception.DataValidationException.ValidationResult> validationErrors);


        /// <summary>
        /// Adds the given error to the records Error-List (Cumulative) with error. If the
        /// error is of the type ServerResponseException it is also retried to append the
        /// Server common error (if it exists).
        /// Set the record to the upload state
        /// (=>into the rigths status depending if it is marked for submission or not)
        /// and modification time (no value is set if save is false) and add the given error to the
        /// Errors list ({see cref="AddErrorsToCollectionIfNeeded" />}.
        /// Then the records status is checked if it is a phoneoffline status and if the service
        /// should set the status automatically back to the offline status
        /// ({see cref="SetStatusIfNeededForOffline" />})
        /// Raises the event {see cref="RecordChanged" />} with the kind 'modify' and a flag for
        /// the header of the status of status.State (if changed).
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The record Guid</param>
        /// <param name="error">The error to be added to the error queue to the record</param>
        Task SetErrorAsync(TokenDescriptor token, Guid recordId, IDataRecordError error);


        /// <summary>
        /// Rename the record 
        /// (=> sets modification time and set status to "DataRecordState.Edited" and  status to "MarkedForSend" if the old state was already MarkedForSend)
        /// and notifies that the record has changed (since the data has been changed).
        /// </summary>
        /// <param name="token">The smap token.</param>
        /// <returns>Updated record header</returns>
        /// <param name="recordId">The record Guid</param>
        /// <param name="newTitle">The new title. Must not be null or empty</param>
        Task<DataRecord> RenameAsync(TokenDescriptor token, Guid recordId, string newTitle);


        /// <summary>
        /// Restarts the transmission of this records by setting the status back to its root status
        /// (MarkedForSend if the MarkedForSendState is truthy and MarkedForSend is not already
        /// assigned. Otherwise it set the status
        /// back to its root status EditedByUser). In addition all items from the errors list are
        /// removed. (=> sets modification time and adds errors to the records header list)
        /// Raises the event {see cref="RecordChanged" />} with the kind 'modify' and
        /// a flag for the header state change.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The record Guid</param>
        Task RestartTransmissionAsync(
            TokenDescriptor token,
            Guid recordId);


        /// <summary>
        /// Converts a record into edit mode if the error is based on form validations
        /// Should be called on device startup to convert records that resulted in
        /// an error at the server that cannot be automatically repaired.
        /// If a record gets fixed back to edit mode during this old process, it's simple put back into edit mode and the normal error mechanism continues to work
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="recordId">The record Guid</param>
        /// <returns></returns>
        Task<DataRecord> ConvertFailedForEditAsync(TokenDescriptor token, Guid recordId);


        /// <summary>
        /// Creates a new record with the data record state 'Draft'. A DataRecordHeader is created and a new record ID is determined.
        /// Events are not sent! Before the record is further processed, it must be checked whether the record is already known
        /// and thus exists locally on this device.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>Returns the id of the newly created record</returns>
        Task<Guid> CreateDraftAsync(TokenDescriptor token);


        /// <summary>
        /// Creates the record from a publish package for previewing it. A record in state "Draft" is created in memory and a
        /// new record ID is determined. No events are raised and the draft saved to the device.
        /// Therefore before the record is further processed, it must be checked whether the record is already known
        /// and thus exists locally on this device.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>Returns the new id of the newly created record</returns>
        Task<(Guid recordId, DataRecord record)> CreateDraftForPreviewSmapAsync(TokenDescriptor token);
    }
}
