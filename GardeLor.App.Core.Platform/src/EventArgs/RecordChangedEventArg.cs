namespace GardeLor.App.Core.Platform.EventArgs
{
    #region

    using System;
    using Model.Data.DataRecord;
    using Model.SmapToken;

    #endregion

    /// <summary>
    /// Event arguments describing a change of a data record
    /// </summary>
    public class RecordChangedEventArg : System.EventArgs
    {
        /// <summary>
        /// Kinds of changes that can happen to a record
        /// </summary>
        [Flags]
        public enum RecordChangeFlags
        {
            None = 0,
            /// <summary>
            /// Unspecified sets every flag from Added through Removed (2+4+8+16+32+64 = 126), so
            /// HasFlag on any single kind is true for it.
            /// </summary>
            Unspecified = 126,
            Added = 2,
            Updated = 4,
            MarkedAsDeleted = 8,
            MarkedAsRemovedFromServer = 16,
            MarkedForSend = 32,
            Removed = 64,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordChangedEventArg"/> class.
        /// Marking kinds (deleted, removed from server, marked for send) also imply an update.
        /// </summary>
        /// <param name="smapToken">The smap token, must not be null.</param>
        /// <param name="recordId">The record id.</param>
        /// <param name="recordHeader">The record header.</param>
        /// <param name="changeKind">The kind of change.</param>
        public RecordChangedEventArg(
            TokenDescriptor smapToken,
            Guid recordId,
            DataRecordHeader recordHeader,
            RecordChangeFlags changeKind = RecordChangeFlags.Unspecified)
        {
            // Only the token is checked; recordHeader may be null, as for a removal that carries
            // no header.
            if (smapToken == null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            SmapToken = smapToken;
            RecordId = recordId;
            RecordHeader = recordHeader;
            ChangeKind = changeKind;

            // Marking kinds change record state, so listeners filtering on Updated must also see
            // them.
            if (ChangeKind.HasFlag(RecordChangeFlags.MarkedAsDeleted)
                || ChangeKind.HasFlag(RecordChangeFlags.MarkedAsRemovedFromServer)
                || ChangeKind.HasFlag(RecordChangeFlags.MarkedForSend))
            {
                // Example: MarkedForSend (32) becomes 32 | 4 = 36, so HasFlag(Updated) is true
                // while the original marking flag is kept.
                ChangeKind |= RecordChangeFlags.Updated;
            }
        }

        /// <summary>
        /// Gets the smap token.
        /// </summary>
        public TokenDescriptor SmapToken { get; }

        /// <summary>
        /// Gets the record id.
        /// </summary>
        public Guid RecordId { get; }

        /// <summary>
        /// Gets the record header.
        /// </summary>
        public DataRecordHeader RecordHeader { get; }

        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        public RecordChangeFlags ChangeKind { get; }
    }
}
