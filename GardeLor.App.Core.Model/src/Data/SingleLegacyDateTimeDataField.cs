/*
 * Data field that holds a LocalDateTime under the type string "SingleDateTime". It is kept
 * separate from SingleLocalDateTimeDataField, which holds the same value type under
 * "SingleLocalDateTime".
 */
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    /// <summary>
    /// This DateTimeField is used by Legacy custom fields created with DateTime.
    /// </summary>
    [Service(typeof(IDataField), "SingleDateTime", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleLegacyDateTimeDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>,  ISingleValueField<LocalDateTime>
    {
        public SingleLegacyDateTimeDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "SingleDateTime";
        }

        /// <summary>
        /// This converter attribute is the only difference in how the value is serialized, compared
        /// with the SingleLocalDateTime field, which has no converter.
        /// </summary>
        [JsonConverter(typeof(LocalDateTimeToDateTimeJsonConverter))]
        public LocalDateTime Value { get; set; }
    }
}
