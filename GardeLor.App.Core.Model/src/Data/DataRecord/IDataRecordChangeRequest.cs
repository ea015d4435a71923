/*
 * A change request carries a revision number. RecordTypeEnum is written to JSON as "Record" or
 * "Task".
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public interface IDataRecordChangeRequest
    {
        int Revision { get; }
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum RecordTypeEnum
    {
        Record,
        Task
    }
}
