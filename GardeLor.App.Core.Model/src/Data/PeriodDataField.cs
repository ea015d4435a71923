/*
 * Data field that holds one NodaTime Period. Unlike most fields here, it uses metadata with a
 * FaultyValue slot, and its type string "Period" matches its Service key.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using NodaTime;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "Period", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class PeriodDataField : AbstractDataField<FieldMetaDataWithFaultyValue, FieldClientMetaData>, ISingleValueField<Period>
    {
        public PeriodDataField(string brickId) : base(brickId)
        {
        }

        protected override string GetTypeString()
        {
            return "Period";
        }

        public Period Value { get; set; }
    }
}
