/*
 * Data field that holds one string value, with metadata that can also carry a faulty value. Its
 * type string "String" matches the key in its Service attribute.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "String", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class StringDataField : AbstractDataField<FieldMetaDataWithFaultyValue, FieldClientMetaData>, ISingleValueField<string>
    {
        public StringDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "String";
        }

        public string Value { get; set; }

    }    
}
