/*
 * Immutable pair linking a token id to a local data record id.
 */
using System;

namespace GardeLor.App.Core.Model
{
    public class DataRecordUpload
    {
        public DataRecordUpload(Guid tokenId, Guid localDataRecordId)
        {
            TokenId = tokenId;
            LocalDataRecordId = localDataRecordId;
        }

        public Guid TokenId { get; }
        public Guid LocalDataRecordId { get; }
    }
}
