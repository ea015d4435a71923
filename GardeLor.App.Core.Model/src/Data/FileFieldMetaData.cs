/*
 * File-field metadata that adds an optional audio duration and a reference to an original file,
 * each serialized under its Server key.
 */
using Newtonsoft.Json;
using NodaTime;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Model.Data
{
    public class FileFieldMetaData : FieldMetaData
    {
        [JsonProperty(MetaKey.Server.AudioDuration)]
        public Duration? AudioDuration { get; set; }

        [JsonProperty(MetaKey.Server.OriginalFile)]
        public SingleFileDataField OriginalFile { get; set; }
    }
}
