/*
 * Data field that holds one OffsetDateTime, a local date and time together with its UTC offset.
 * Its type string "SingleOffsetDateTime" matches the key in its Service attribute.
 */
using NodaTime;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "SingleOffsetDateTime", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleOffsetDateTimeDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>, ISingleValueField<OffsetDateTime>
    {
        public SingleOffsetDateTimeDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "SingleOffsetDateTime";
        }

        public OffsetDateTime Value { get; set; }
    }
}
