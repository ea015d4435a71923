/*
 * Data field that holds a calendar date with no time of day, identified by the type string
 * "SingleDate", which matches its Service key.
 */
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "SingleDate", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleDateDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>, ISingleValueField<LocalDate>
    {
        public SingleDateDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "SingleDate";
        }

        /// <summary>
        /// The value is written and read with LocalDateToDateTimeJsonConverter instead of the
        /// serializer's default handling of LocalDate.
        /// </summary>
        [JsonConverter(typeof(LocalDateToDateTimeJsonConverter))]
        public LocalDate Value { get; set; }
    }
}
