using System;
using JetBrains.Annotations;
using MvvmCross.ViewModels;
using NodaTime;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Model.Data.DataRecord.RecordEntry
{
    /// <summary>
    ///     Enthält Informationen über einen DataRecord, der nur
    ///     auf dem Server gespeichert und noch nicht auf das
    ///     aktuelle Gerät geladen wurde.
    /// </summary>
    public class ServerRecordEntry: MvxNotifyPropertyChanged, IDataRecordEntry 
    {
        /// <summary>                                         
        ///     Der ServerState, der für diesen DataRecord verwendet wird.
        /// </summary>
        ServerDataRecordState serverState;


        /// <summary>
        ///     Id der Runtime-Instanz des aktuellen Geräts.
        /// </summary>
        readonly Guid runtimeIdForLocalDevice;
        bool hasUnknownError;
        bool hasUnknownDownloadError;
        bool hasUnknownUploadError;
        bool isServerRecordIncomplete;
        bool wasOfflineLastTime;
        bool isServerStateObsolete;
        bool isToNewForRuntime;


        /// <summary>
        ///     Erstellt ein neues <see cref="ServerRecordEntry"/> mit Informationen
        ///     aus dem übergebenen <see cref="ServerDataRecordState"/>.
        /// </summary>
        /// <param name="serverState">
        ///     Der <see cref="ServerDataRecordState"/> der zugrunde liegende Hüle
        ///     für den <see cref="ServerRecordEntry"/>-Instanz.
        /// </param>
        /// <param name="tokenId">
        ///     Die Token-Id, uter der der DataRecord abgelegt wird.
        /// </param>
        public ServerRecordEntry([NotNull] ServerDataRecordState serverState, Guid tokenId, Guid runtimeIdForLocalDevice )
        {
            // The token version is taken from the server state when the entry is created and is
            // not refreshed by Update.
            if( serverState == null ) throw new ArgumentNullException(nameof(serverState));

            this.serverState = serverState;
            this.SmapToken = new TokenDescriptor { TokenId = tokenId, Version = serverState.Version};
            this.runtimeIdForLocalDevice = runtimeIdForLocalDevice;
        }


        public Guid? AssignedRuntimeId => this.serverState.RuntimeInstanceId;
        public Instant? CompletedDate => this.serverState.CompletedDate;
        public Instant CreatedDate => this.serverState.ClientCreatedDate;
        public string CreatorMail => this.serverState.CreatorMail;
        public Instant? AssignmentDate => this.serverState.LastAssignmentHistoryItem?.TimeStamp;
        public bool IsAssignedToOtherDevice => this.IsAssignedToAnyDevice && !this.IsAssignedToThisDevice;
        /// <summary>
        /// With no assignment the comparison is false, so an unassigned server record is neither on
        /// this device nor on another one.
        /// </summary>
        public bool IsAssignedToThisDevice => this.runtimeIdForLocalDevice == this.AssignedRuntimeId;
        public bool IsForwarded => false;
        /// <summary>
        /// LocalRecordId is always null, so this is always false for a server-only entry.
        /// </summary>
        public bool IsLocalAvailable => this.LocalRecordId.HasValue && this.IsAssignedToThisDevice;
        public bool IsAssignedToAnyDevice => this.AssignedRuntimeId.HasValue;
        public Guid? LocalRecordId => null;
        public Instant ModifiedDate => this.serverState.ClientModifiedDate;
        public Instant? ReceivedDate => this.serverState.ReceivedDate;
        public Instant? ReceivedCompletedDate => this.serverState.ReceivedCompletedDate;
        public RecordTypeEnum RecordType => this.serverState.RecordType;
        public int ServerRevision => this.serverState.Revision;
        public Instant? SendDate => null;
        public Guid? ServerRecordId => this.serverState.RecordId;
        public TokenDescriptor SmapToken { get; }
        public DataRecordSubmissionRequest SubmissionRequest => null;
        public string Title => this.serverState.Title;


        /// <summary>
        ///     Stellt einen eventuellen Fehler beim Verarbeiten des Records dar.
        /// </summary>
        /// <remarks>Zu einem Zeitpunkt kann maximal ein Fehler vorliegen. Das bedeutet
        /// das erste zutreffende Fehlerereignis wird übergeben.</remarks>
        public DataRecordEntryErrorEnum Error
        {
            // Priority order differs from LocalRecordEntry: the runtime flags come first, and
            // assignment to another device is an error here.
            get {                         
                if( this.WasOfflineLastTime ) 
                    return DataRecordEntryErrorEnum.WasOfflineLastTime;
                        
                if( this.IsServerStateObsolete ) 
                    return DataRecordEntryErrorEnum.ServerStateIsObsolete;

                if( this.IsToNewForRuntime ) 
                    return DataRecordEntryErrorEnum.ToNewForRuntime;

                if( this.IsServerRecordIncomplete ) 
                    return DataRecordEntryErrorEnum.ServerRecordIncomplete;

                // A record held by another device cannot be loaded here, so it is reported before
                // any of the unknown errors.
                if( this.IsAssignedToOtherDevice ) 
                    return DataRecordEntryErrorEnum.AssignedToOtherDevice;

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
        ///     Sofern <see cref="ServerRecordEntry.Error"/> auf 
        ///     <see cref="DataRecordEntryErrorEnum.None"/> gesetzt ist, wird false geliefert,
        ///     sonst true.
        /// </summary>
        public bool HasError
        {
            get {
                return this.Error != DataRecordEntryErrorEnum.None;
            }
        }


        /// <summary>
        /// A server-only entry came from the server state itself, so it cannot be marked as
        /// removed.
        /// </summary>
        public bool IsRemovedFromServer => false;


        /// <summary>
        ///     Zeigt an, ob der zugehörige Datensatz als Draft (Type = "Datensatz") gespeichert ist.
        /// </summary>
        /// <value>True, falls die matchende Source-Abbildung "Datensatz"</value>
        public bool IsDraft => this.serverState.RecordType == RecordTypeEnum.Record;


        /// <summary>
        ///     Zeigt an, ob der zugehörige Datensatz als Task (Type = "Aufgabe") gespeichert ist.
        /// </summary>
        /// <value>True, falls die matchende Source-Abbildung "Aufgabe"</value>
        public bool IsTask => this.serverState.RecordType == RecordTypeEnum.Task;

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


        public bool HasSmapVersionDeletedSendError => false;


        public bool HasSmapVersionDeletedSubmitError => false;


        public bool HasUnknownError 
        { 
            get {
                return this.hasUnknownError;
            }
            set {
                this.SetProperty( ref this.hasUnknownError, value);
            }
        }

        /// <summary>
        /// Send and submit errors exist only on local headers, so a server-only entry never reports
        /// them.
        /// </summary>
        public bool HasSendError => false;


        public bool HasUserNotFoundSubmitError => false;


        public bool HasInsufficientPermissionsSubmitError => false;


        /// <summary>
        /// Fresh server state clears the obsolete flag; the other error flags are kept until they
        /// are reset elsewhere.
        /// </summary>
        public void Update(ServerDataRecordState serverDataRecordState)
        {
            if( serverDataRecordState == null ) throw new ArgumentNullException(nameof(serverDataRecordState));

            this.serverState = serverDataRecordState;

            // Set before raising all properties so that listeners see the cleared flag.
            this.IsServerStateObsolete = false;

            this.RaiseAllPropertiesChanged();
        }
    }
}
