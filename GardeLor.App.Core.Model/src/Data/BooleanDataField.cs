/*
 * Boolean data field holding a plain bool that defaults to false. It registers under the name
 * "Boolean", the same string GetTypeString returns, which is the name the JSON type converter
 * resolves by.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "Boolean", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class BooleanDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>, ISingleValueField<bool>
    {
        public BooleanDataField(string brickId) : base(brickId)
        {
            if (brickId == null) throw new ArgumentNullException(nameof(brickId));
        }

        protected override string GetTypeString()
        {
            return "Boolean";
        }
        public bool Value { get; set; }
    }
}
