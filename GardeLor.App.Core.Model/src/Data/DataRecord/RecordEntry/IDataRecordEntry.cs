using System;
using System.ComponentModel;
using JetBrains.Annotations;
using NodaTime;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model.Data.DataRecord.RecordEntry
{
    /// <summary>
    /// The list view of a record or task, combining local and server state. Raises PropertyChanged
    /// so the UI can follow state changes.
    /// </summary>
    [PublicAPI]
    public interface IDataRecordEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// The smapToken information of the record.
        /// </summary>
        [NotNull]
        TokenDescriptor SmapToken { get; }
        /// <summary>
        /// The local Guid of the datarecord. Null, if the datarecord does not exist in local storage.
        /// </summary>
        Guid? LocalRecordId { get; }
        /// <summary>
        /// The server Guid of the datarecord. Null, if the datarecord does not exist on the server.
        /// </summary>
        Guid? ServerRecordId { get; }
        /// <summary>
        /// The device guid, on which the record is running.
        /// </summary>
        Guid? AssignedRuntimeId { get; }
        /// <summary>
        /// Mail of the record creator. Null, if no record creator is known.
        /// </summary>
        string CreatorMail { get; }
        /// <summary>
        /// Date, when the entry was created.
        /// </summary>
        Instant CreatedDate { get; }
        /// <summary>
        /// The server revision of the datarecord. The revision field is the counter of modifications to the datarecord on the server.
        /// A locally existing datarecord has the same revision as on the server, when the upload was successfully done.
        /// </summary>
        int ServerRevision { get; }
        /// <summary>
        /// Date, when the entry has been sent to the server for completion. Null, if it is not a task.
        /// </summary>
        Instant? SendDate { get; }
        /// <summary>
        /// Date, when the task was received by the client. Null, if it is not a task.
        /// </summary>
        Instant? AssignmentDate { get; }
        /// <summary>
        /// Date, when the task was received as completed from the server. Null, if it is not a task and not completed.
        /// </summary>
        Instant? CompletedDate { get; }
        /// <summary>
        /// Date, when the entry has been received from the server. Null, if the task entry is new.
        /// </summary>
        Instant? ReceivedDate { get; }
        /// <summary>
        /// Date, when the entry has been received as completed from the server. Null, the task has not been completed yet.
        /// </summary>
        Instant? ReceivedCompletedDate { get; }
        /// <summary>
        /// The last syncronization date with the server.
        /// </summary>
        Instant ModifiedDate { get; }
        /// <summary>
        /// The required submissionRequest (sendRequest) of the task. Removes informations, which has be read on the server.
        /// </summary>
        [NotNull]
        DataRecordSubmissionRequest SubmissionRequest { get; }
        /// <summary>
        /// The title of the datarecord to show on the UI.
        /// </summary>
        [NotNull]
        string Title { get; }
        /// <summary>
        /// The time stamp information is outdated. Maybe the records was not uploaded while the offline mode was active, or the task was assigned to someone else.
        /// </summary>
        bool IsServerStateObsolete { get; set; }
        /// <summary>
        /// Set when the entry could not be synchronized during the last offline period. Maps to
        /// DataRecordEntryErrorEnum.WasOfflineLastTime.
        /// </summary>
        bool WasOfflineLastTime { get; set; }
        /// <summary>
        /// Is the datarecord of this entry a draft?
        /// </summary>
        bool IsDraft { get; }
        /// <summary>
        /// Is the entry a task or a normal datarecord?
        /// </summary>
        bool IsTask { get; }
        /// <summary>
        /// Is the datarecord currently available in local storage?
        /// </summary>
        bool IsLocalAvailable { get; }
        /// <summary>
        /// Is the local datarecord newer than the server datarecord?
        /// </summary>
        bool IsForwarded { get; }
        /// <summary>
        /// Set when the record needs a newer runtime than this one. Maps to ToNewForRuntime.
        /// </summary>
        bool IsToNewForRuntime { get; set; }
        /// <summary>
        /// Is the datarecord available on the server and is removed from there?
        /// </summary>
        bool IsRemovedFromServer { get; }
        /// <summary>
        /// Are there any errors? (unknown error, submit error, send error, record is removed, local record not available, ...)
        /// </summary>
        bool HasError { get; }
        /// <summary>
        /// Does the datarecord have incomplete informations from the server?
        /// </summary>
        bool IsServerRecordIncomplete { get; set; }
        /// <summary>
        /// Is the datarecord assigned to another device?
        /// </summary>
        bool IsAssignedToOtherDevice { get; }
        /// <summary>
        /// Is the datarecord assigned to this device?
        /// </summary>
        bool IsAssignedToThisDevice { get; }
        /// <summary>
        /// Is the datarecord assigned to any device?
        /// </summary>
        bool IsAssignedToAnyDevice { get; }
        /// <summary>
        /// Is it a record or a task?
        /// </summary>
        RecordTypeEnum RecordType { get; }
        /// <summary>
        /// Has the state been changed to an unknown error during a download from the server?
        /// </summary>
        bool HasUnknownDownloadError { get; set; }
        /// <summary>
        /// Has the state been changed to an unknown error during an upload to the server?
        /// </summary>
        bool HasUnknownUploadError { get; set; }
        /// <summary>
        /// The message to the smap runtime has not been sent, because the corresponding smap version has been deleted from the server.
        /// </summary>
        bool HasSmapVersionDeletedSendError { get; }
        /// <summary>
        /// The record has not been uploaded, because the corresponding smap version has been deleted from the server.
        /// </summary>
        bool HasSmapVersionDeletedSubmitError { get; }
        /// <summary>
        /// Has the state been changed to an unknown error?
        /// </summary>
        bool HasUnknownError { get; set; }
        /// <summary>
        /// Are there errors like datarecord not sent?
        /// </summary>
        bool HasSendError { get; }
        /// <summary>
        /// The user could not be found on the server.
        /// </summary>
        bool HasUserNotFoundSubmitError { get; }
        /// <summary>
        /// The user who uploaded the task has not enough permissions to reassign the task.
        /// </summary>
        bool HasInsufficientPermissionsSubmitError { get; }
        /// <summary>
        /// Error of the datarecord or empty.
        /// </summary>
        DataRecordEntryErrorEnum Error { get; }
    }

    [PublicAPI]
    public interface ILocalRecordEntry : IDataRecordEntry
    {
        /// <summary>
        /// Refreshes the entry's state from a newer server header.
        /// </summary>
        void Update([NotNull] DataRecordHeader dataRecordHeader);

        /// <summary>
        /// Is the datarecord editable?
        /// </summary>
        bool IsEditable { get; }
    }

    [PublicAPI]
    public enum DataRecordEntryErrorEnum
    {
        LocalObsolete,
        LocalObsoleteButReassignable,
        AssignedToOtherDevice,
        ServerStateIsObsolete,
        ToNewForRuntime,
        RemovedFromServer,
        ServerRecordIncomplete,
        WasOfflineLastTime,
        UnknownUploadError,
        UnknownDownloadError,
        Unknown,
        None,
    }
}
