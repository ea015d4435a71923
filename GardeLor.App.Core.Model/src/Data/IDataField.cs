/*
 * A data field names its brick and its type and carries server and client metadata.
 * DataFieldStringConverter reads and writes its JSON form.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.MetaData;

namespace GardeLor.App.Core.Model.Data
{
    [PublicAPI]
    [JsonConverter(typeof(DataFieldStringConverter))]
    public interface IDataField
    {
        [NotNull]
        string BrickId { get; }

        [NotNull]
        string Type { get; }

        [NotNull]
        FieldMetaData Meta { get; }

        [NotNull]
        FieldClientMetaData ClientMeta { get; }
    }
}
