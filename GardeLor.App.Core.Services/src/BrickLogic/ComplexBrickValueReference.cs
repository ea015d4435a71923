/*
 * Defines the "complexbrick" value reference: a brick id plus a column id (ColId) that selects one
 * field of that brick's current complex object, watched by ComplexBrickValueWatcher<>.
 */
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Services.BrickLogic
{
    [ValueTypeBase.Implementation("complexbrick", typeof(ComplexBrickValueWatcher<>))]
    public class ComplexBrickValueReference: ValueType
    {
        public string BrickId { get; set; }
        public string ColId { get; set; }

        public override string Type { get { return "complexbrick"; } }
    }
}
