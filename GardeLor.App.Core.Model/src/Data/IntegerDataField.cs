/*
 * Whole-number data field storing a nullable long, where null means no value. It is registered and
 * typed as "Integer" and, like the Number field, uses FieldMetaDataWithFaultyValue as its server
 * metadata.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "Integer", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class IntegerDataField : AbstractDataField<FieldMetaDataWithFaultyValue, FieldClientMetaData>, ISingleValueField<long?>
    {
        public IntegerDataField(string brickId) : base(brickId)
        {
            if (brickId == null) throw new ArgumentNullException(nameof(brickId));
        }

        protected override string GetTypeString()
        {
            return "Integer";
        }
        public long? Value { get; set; }
    }
}
