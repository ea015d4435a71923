/*
 * Data field that holds one LocalDateTime with no offset or zone and no converter attribute. Its
 * type string "SingleLocalDateTime" keeps it separate from the legacy "SingleDateTime" field.
 */
using NodaTime;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "SingleLocalDateTime", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SingleLocalDateTimeDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>, ISingleValueField<LocalDateTime>
    {
        public SingleLocalDateTimeDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "SingleLocalDateTime";
        }

        public LocalDateTime Value { get; set; }
    }
}
