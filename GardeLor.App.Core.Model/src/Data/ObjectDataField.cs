/*
 * Data field that holds a single ComplexObject through ISingleValueField. Its type string "Object"
 * matches the key in its Service attribute.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "Object", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class ObjectDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>, ISingleValueField<ComplexObject>
    {
        public ObjectDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "Object";
        }

        public ComplexObject Value { get; set; }

    }    
}
