/*
 * Field metadata that adds an untyped FaultyValue, serialized under the Roaming key.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Data.MetaData
{
    public class FieldMetaDataWithFaultyValue : FieldMetaData
    {
        [JsonProperty(MetaKey.Roaming.FaultyValue)]
        public object FaultyValue { get; set; }
    }
}
