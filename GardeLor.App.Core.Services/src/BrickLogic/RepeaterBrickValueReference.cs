/*
 * Defines the "repeaterbrick" value reference: a brick id plus a nested Child value definition,
 * registered under the same key that Type returns.
 */
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Services.BrickLogic
{
    [ValueTypeBase.Implementation("repeaterbrick", typeof(RepeaterBrickValueWatcher<>))]
    public class RepeaterBrickValueReference : ValueType
    {
        public string BrickId { get; set; }
        public ValueTypeBase Child { get; set; }

        public override string Type { get { return "repeaterbrick"; } }


    }
}
