using System;
using JetBrains.Annotations;
using MvvmCross.ViewModels;
using NodaTime;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model.Data.DataRecord.RecordEntry
{
    /// <summary>
    ///     Stellt die zum lokalen Gerät gehörenden DataRecord Informationen 
    ///     dar (siehe <see cref="DataRecordHeader"/>.
    /// </summary>
    public class LocalRecordEntry: MvxNotifyPropertyChanged, ILocalRecordEntry 
    {
        /// <summary>
        ///     Der <see cref="DataRecordHeader"/> der zugrunde liegende 
        ///     <see cref="IDataRecordDAO"/>s.
        /// </summary>
        DataRecordHeader recordHeader;


        /// <summary>
        ///     Id der Runtime-Instanz des aktuellen Geräts.
        /// </summary>
        readonly Guid runtimeIdForLocalDevice;


        bool wasOfflineLastTime;
        bool hasUnknownError;
        bool hasUnknownDownloadError;
        bool hasUnknownUploadError;
        bool isServerRecordIncomplete;
        bool isServerStateObsolete;
        bool isToNewForRuntime;


        /// <summary>
        ///     Erstellt einen neuen <see cref="ILocalRecordEntry"/> anhand der übergebenen 
        ///     Informationen der lokalen Daten.
        /// </summary>
        /// <param name="localRecordId">
        ///     Die lokale Id des Records.
        /// </param>
        /// <param name="token">
        ///     Das <see cref="TokenDescriptor"/> Objekt, das den Record pro Version und Token zuordnet.
        /// </param>
        /// <param name="recordHeader">
        ///     Der <see cref="DataRecordHeader"/> der zugrunde liegende 
        ///     <see cref="IDataRecordDAO"/>s.
        /// </param>
        /// <param name="runtimeIdForLocalDevice">
        ///     Die Id der RuntimeInstanz des aktuellen Geräts.
        /// </param>
        public LocalRecordEntry([NotNull] Guid localRecordId, [NotNull] TokenDescriptor token,  [NotNull] DataRecordHeader recordHeader, Guid runtimeIdForLocalDevice)
        {
            // The localRecordId annotation has no effect on a Guid value type, so only token and
            // recordHeader are checked here.
            if( token == null ) throw new ArgumentNullException(nameof(token));
            if( recordHeader == null ) throw new ArgumentNullException(nameof(recordHeader));

            this.LocalRecordId = localRecordId;
            this.SmapToken = token;
            this.recordHeader = recordHeader;
            this.runtimeIdForLocalDevice = runtimeIdForLocalDevice;
        }


        /// <summary>
        /// Null means no device holds the record; the checks below rely on that.
        /// </summary>
        public Guid? AssignedRuntimeId => this.recordHeader.RuntimeInstanceId;
        public Instant? CompletedDate => this.recordHeader.CompletedDate;
        public Instant CreatedDate => this.recordHeader.CreatedDate;
        public string CreatorMail => this.recordHeader.CreatorMail;
        public Instant? AssignmentDate => this.recordHeader.LastAssignmentHistoryItem?.TimeStamp;


        public bool IsAssignedToOtherDevice
        {
            get {
                return this.IsAssignedToAnyDevice && !this.IsAssignedToThisDevice;
            }
        }


        /// <summary>
        /// A record without a server id exists only on this device, so it counts as assigned here
        /// even though AssignedRuntimeId is null.
        /// </summary>
        public bool IsAssignedToThisDevice
        {
            get {
                // Comparing with a null AssignedRuntimeId gives false, so a server-known record
                // that is assigned to no device is not treated as local.
                if( this.ServerRecordId.HasValue )
                    return this.runtimeIdForLocalDevice == AssignedRuntimeId;            

                return true;
            }
        }


        public bool IsForwarded
        {
            get {
                return this.SubmissionRequest != null;
            }
        }


        public bool IsLocalAvailable
        {
            get {
                // Needs both a local copy and the assignment; a record handed to another device
                // stays local but is no longer available.
                return this.LocalRecordId.HasValue && this.IsAssignedToThisDevice;
            }
        }


        public bool IsAssignedToAnyDevice
        {
            get {
                return this.AssignedRuntimeId.HasValue;
            }
        }


        public Guid? LocalRecordId { get; }
        public Instant ModifiedDate => this.recordHeader.ModifiedDate;
        public Instant? ReceivedDate => this.recordHeader.ReceivedDate;
        public Instant? ReceivedCompletedDate => this.recordHeader.ReceivedCompletedDate;
        public RecordTypeEnum RecordType => this.recordHeader.RecordType;
        public int ServerRevision => this.recordHeader.ServerRevision;
        public Instant? SendDate => this.recordHeader.SendDate;
        public Guid? ServerRecordId => this.recordHeader.ServerRecordId;
        public TokenDescriptor SmapToken { get; }
        public DataRecordSubmissionRequest SubmissionRequest => this.recordHeader.SubmissionRequest;
        public string Title => this.recordHeader.Title;


        /// <summary>
        ///     Stellt einen eventuellen Fehler beim Verarbeiten des Records dar.
        /// </summary>
        /// <remarks>Zu einem Zeitpunkt kann maximal ein Fehler vorliegen. Das bedeutet
        /// das erste zutreffende Fehlerereignis wird übergeben.</remarks>
        public DataRecordEntryErrorEnum Error
        {
            // The checks run in priority order and only the first hit is reported; moving a check
            // changes which error the user sees.
            get {
                if( this.WasOfflineLastTime ) 
                    return DataRecordEntryErrorEnum.WasOfflineLastTime;

                // A local copy loses its claim only while the record is still open, meaning not
                // completed and not a finished submission; completed records are exempt.
                if( !this.IsAssignedToThisDevice && this.CompletedDate == null && ( this.SubmissionRequest == null || this.SubmissionRequest.SubmissionCompletedDate == null )) {
                    // Another device holds it, so this copy is outdated; with no holder at all it
                    // can be claimed again.
                    if( this.IsAssignedToAnyDevice )
                        return DataRecordEntryErrorEnum.LocalObsolete;

                    return DataRecordEntryErrorEnum.LocalObsoleteButReassignable;
                }

                if( this.IsRemovedFromServer )
                    return DataRecordEntryErrorEnum.RemovedFromServer;

                if( this.IsServerStateObsolete )
                    return DataRecordEntryErrorEnum.ServerStateIsObsolete;

                if( this.IsToNewForRuntime )
                    return DataRecordEntryErrorEnum.ToNewForRuntime;

                // A revision gap gives the same result as the explicit flag, but it is checked
                // only after removal and too-new runtime have been ruled out.
                if( this.recordHeader.LocalRevision != this.recordHeader.ServerRevision)
                    return DataRecordEntryErrorEnum.ServerStateIsObsolete;

                if( this.IsServerRecordIncomplete ) 
                    return DataRecordEntryErrorEnum.ServerRecordIncomplete;

                if( this.HasUnknownUploadError )
                    return DataRecordEntryErrorEnum.UnknownUploadError;

                if( this.HasUnknownDownloadError ) 
                    return DataRecordEntryErrorEnum.UnknownDownloadError;

                if( this.HasUnknownError ) 
                    return DataRecordEntryErrorEnum.Unknown;

                return DataRecordEntryErrorEnum.None;
            }
        }


        /// <summary>
        ///     Sofern <see cref="LocalRecordEntry.Error"/> auf 
        ///     <see cref="DataRecordEntryErrorEnum.None"/> gesetzt ist, wird false geliefert,
        ///     sonst true.
        /// </summary>
        public bool HasError
        {
            get {
                // Evaluates the whole Error chain on every read.
                return this.Error != DataRecordEntryErrorEnum.None;
            }
        }
            

        /// <summary>
        ///     Flag zeigt an, dass ein konkreter <see cref="LocalRecordEntry"/> lokal 
        ///     zwar bekannt ist, jedoch beim letzten Synchronisierungsvorgang 
        ///     serverseitig z.B. durch Löschung entfernt worden ist.
        /// </summary>
        /// <value>
        ///     True, falls der <see cref="LocalRecordEntry"/> lokal bekannt ist, jedoch
        ///     serverseitig nicht mehr vorhanden ist (z.B. gelöscht wurde).
        /// </value>
        public bool IsRemovedFromServer {
            get {
                return this.recordHeader.IsRemovedFromServer;
            }
        }


        public bool IsEditable
        {
            get {
                // Editing stops once the record has been sent or forwarded, when it is not
                // available here, or when any error is present.
                return this.SendDate == null && this.SubmissionRequest == null && IsLocalAvailable && !this.HasError;
            }
        }


        /// <summary>
        ///     Zeigt an, ob der zugehörige Datensatz als Draft (Type = "Datensatz") gespeichert ist.
        /// </summary>
        /// <value>True, falls die matchende Source-Abbildung "Datensatz"</value>
        public bool IsDraft => this.recordHeader.IsDraft;


        /// <summary>
        ///     Zeigt an, ob der zugehörige Datensatz als Task (Type = "Aufgabe") gespeichert ist.
        /// </summary>
        /// <value>True, falls die matchende Source-Abbildung "Aufgabe"</value>
        public bool IsTask => this.recordHeader.IsTask;


        public bool IsServerStateObsolete
        {
            get {
                return this.isServerStateObsolete;
            }
            set {
                this.SetProperty( ref this.isServerStateObsolete, value);
            }
        }
            
        public bool IsToNewForRuntime
        {
            get {
                return this.isToNewForRuntime;
            }
            set {
                this.SetProperty( ref this.isToNewForRuntime, value);
            }
        }
            
        public bool IsServerRecordIncomplete
        {
            get {
                return this.isServerRecordIncomplete;
            }
            set {
                this.SetProperty( ref this.isServerRecordIncomplete, value);
            }
        }

        public bool HasUnknownUploadError 
        { 
            get {
                return this.hasUnknownUploadError;
            }
            set {
                this.SetProperty( ref this.hasUnknownUploadError, value);
            }
        }

        public bool HasUnknownDownloadError 
        { 
            get {
                return this.hasUnknownDownloadError;
            }
            set {
                this.SetProperty( ref this.hasUnknownDownloadError, value);
            }
        }         


        public bool HasSmapVersionDeletedSendError
        {
            get {
                return this.recordHeader.HasSmapVersionDeletedSendError;
            }
        }            
            

        public bool HasSmapVersionDeletedSubmitError
        {
            get {
                return this.recordHeader.HasSmapVersionDeletedSubmitError;
            }
        }            


        public bool HasUnknownError 
        { 
            get {
                return this.hasUnknownError;
            }
            set {
                this.SetProperty( ref this.hasUnknownError, value);
            }
        }


        public bool HasSendError
        {
            get {
                // Validation errors count as a send error whenever the list is non-null, even if
                // it is empty.
                return this.recordHeader.HasSendError || this.recordHeader.HasSubmitError || this.recordHeader.ValidationErrors != null;
            }
        }            
            

        public bool HasUserNotFoundSubmitError
        {
            get {
                return this.recordHeader.HasUserNotFoundSubmitError;
            }
        }     
            

        public bool HasInsufficientPermissionsSubmitError
        {
            get {
                return this.recordHeader.HasInsufficientPermissionsSubmitError;
            }
        }     


        /// <summary>
        ///     Wird einmalig beim ersten Laden nach Applikationsstart gesetzt, wenn 
        ///     der Datensatz erst wiederhergestellt werden muss.
        /// </summary>
        public bool WasOfflineLastTime {
            get {
                return this.wasOfflineLastTime;
            }
            set {
                this.SetProperty( ref this.wasOfflineLastTime, value);
            }
        }       


        /// <summary>
        ///     Aktualisiert den <see cref="LocalRecordEntry"/>-Inhalt mit den übergebenen neuen 
        ///     Werten.
        /// </summary>
        /// <param name="dataRecordHeader">
        ///     Der Header mit den neuen Informationen
        /// </param>
        public void Update(DataRecordHeader dataRecordHeader)
        {
            // Replacing the header changes every derived value, so all properties are raised at
            // once instead of one by one.
            if( dataRecordHeader == null ) throw new ArgumentNullException(nameof(dataRecordHeader));

            this.recordHeader = dataRecordHeader;

            this.RaiseAllPropertiesChanged();
        }
    }
}
