using GardeLor.App.Core.Model.SmapToken;
using System;

namespace GardeLor.App.Core.Services.DataRecords
{
    /// <summary>
    /// A local record that the server knew (it has a server id) but that was missing from the
    /// server's record list, so it may have been removed there.
    /// </summary>
    public class PotentialRemovedDataRecordEntry
    {
        public PotentialRemovedDataRecordEntry(TokenDescriptor token, Guid localRecordId, Guid serverRecordId)
        {
            Token = token ?? throw new ArgumentNullException(nameof(token));
            LocalRecordId = localRecordId;
            ServerRecordId = serverRecordId;
        }

        public TokenDescriptor Token { get; }

        public Guid LocalRecordId { get; }

        public Guid ServerRecordId { get; }
    }
}
