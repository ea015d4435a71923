/*
 * Data field that holds a list of strings, identified by the type string "MultiString", which is
 * the same key its Service attribute carries. Values is null until assigned.
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "MultiString", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class MultiStringDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>
    {
        public MultiStringDataField(string brickId) : base(brickId)
        {}

        public System.Collections.Generic.List<string> Values { get; set; }

        protected override string GetTypeString()
        {
            return "MultiString";
        }
    }
}
