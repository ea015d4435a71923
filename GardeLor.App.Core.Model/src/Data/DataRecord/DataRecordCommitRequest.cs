/*
 * Change request that carries a record revision, set in the constructor, and a send instant, which
 * is left at its default until assigned.
 */
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public class DataRecordCommitRequest : IDataRecordChangeRequest
    {
        public DataRecordCommitRequest(int revision)
        {
            Revision = revision;
        }

        public Instant SendDate { get; set; }

        public int Revision { get; set; }
    }
}
