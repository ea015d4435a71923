using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NodaTime;
using GardeLor.App.Core.Shared;


namespace GardeLor.App.Core.Model.Data.DataRecord
{
    /// <summary>
    ///     Speichert eine Version für DataRecord ab.
    /// </summary>
    public class ServerDataRecordState
    {
        /// <summary>
        /// Picks the first Created entry, so the creator is taken from the earliest matching
        /// history item; a null History yields null instead of throwing.
        /// </summary>
        private RecordHistoryItem CreationHistoryItem {
            get {
                return this.History?.FirstOrDefault(hE => hE.Action == RecordHistoryItem.ActionEnum.Created );
            }
        }


        /// <summary>
        ///     Ereignis im Verlauf des Records, durch das
        ///     es zuletzt einem anderen Server zugewiesen wurde.
        /// </summary>
        [JsonIgnore]
        public RecordHistoryItem LastAssignmentHistoryItem {
            // Picks the last Assigned entry, so a later reassignment replaces an earlier one; a
            // null or empty History yields null.
            get {
                return this.History?.LastOrDefault(hE => hE.Action == RecordHistoryItem.ActionEnum.Assigned );
            }
        }


        /// <summary>
        ///     E-Mail Adresse des Erstellers 
        /// </summary>
        public string CreatorMail {
            // Null when History is null or holds no Created entry.
            get { 
                return this.CreationHistoryItem?.UserEmail;
            }
        }


        /// <summary>
        ///     Zeitpunkt der Erstellung
        /// </summary>
        public Instant ClientCreatedDate { get; set; }

        /// <summary>
        /// Set by the client when the record was last changed, as opposed to ReceivedDate, which
        /// the server sets on arrival.
        /// </summary>
        public Instant ClientModifiedDate { get; set; }
        public Instant ReceivedDate { get; set; }
        public Instant? ReceivedCompletedDate { get; set; }

        /// <summary>
        ///     Zeitpunkt der Vervollständigung
        /// </summary>
        public Instant? CompletedDate { get; set; }   
        
        public RecordTypeEnum RecordType { get; set; } 

        /// <summary>
        ///     Serverseitige Id des Records.
        /// </summary>
        public System.Guid RecordId { get; set; }
        /// <summary>
        /// Ids of files the server is still missing for this record; can be null when the payload
        /// leaves it out.
        /// </summary>
        public List<System.Guid> MissingFiles { get; set; }

        /// <summary>
        ///     Revision des Record
        /// </summary>
        public int Revision { get; set; }

        /// <summary>
        ///     Die Id der Instance, die den Record momentan bearbeitet.
        /// </summary>
        public System.Guid? RuntimeInstanceId { get; set; }

        /// <summary>
        ///     Record-Titel
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        ///     Version Informationen der zugrunde liegenden
        ///     SmapDefinition.
        /// </summary>
        public VersionInfo Version { get; set; }


        /// <summary>
        ///     History
        /// </summary>
        public IReadOnlyList<RecordHistoryItem> History { get; set; }


        /// <summary>
        /// Parameterless constructor so Json.NET can build the object and fill the settable
        /// properties.
        /// </summary>
        public ServerDataRecordState()
        {
        }
    }
}
