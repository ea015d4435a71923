/*
 * Data field whose value is a list of groups, each group itself a list of data fields, so fields
 * can nest to any depth. Its type string is "RepeatGroup".
 */
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data
{
    [Service(typeof(IDataField), "RepeatGroup", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class RepeatGroupDataField : AbstractDataField<FieldMetaData, FieldClientMetaData>
    {
        public RepeatGroupDataField(string brickId) : base(brickId)
        {}

        protected override string GetTypeString()
        {
            return "RepeatGroup";
        }

        /// <summary>
        /// The outer list holds one entry per group; each inner list holds that group's fields.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<IDataField>> Values { get; set; }
    }
}
