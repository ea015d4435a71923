/*
 * Numeric data field with a nullable double value, where null means no value. It registers and
 * reports its type as "Number" rather than "Double", and uses FieldMetaDataWithFaultyValue as its
 * server metadata.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "Number", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class DoubleDataField : AbstractDataField<FieldMetaDataWithFaultyValue, FieldClientMetaData>, ISingleValueField<double?>
    {
        public DoubleDataField(string brickId) : base(brickId)
        {
            if (brickId == null) throw new ArgumentNullException(nameof(brickId));
        }

        protected override string GetTypeString()
        {
            return "Number";
        }
        public double? Value { get; set; }
    }
}
