/*
 * A record error writes its kind under the JSON key "type" and is read back through
 * DataRecordErrorTypeStringConverter.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [UsedImplicitly]
    [PublicAPI]
    [JsonConverter(typeof(DataRecordErrorTypeStringConverter))]
    public interface IDataRecordError
    {
        [JsonProperty("type")]
        string ErrorType { get; }
    }
}
