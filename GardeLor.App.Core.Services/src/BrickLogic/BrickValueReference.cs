/*
 * Defines the "brick" value reference, which names one brick by BrickId and is watched by
 * BrickValueWatcher<>; Type returns the same key as its attribute.
 */
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Services.BrickLogic
{
    [ValueTypeBase.Implementation("brick", typeof(BrickValueWatcher<>))]
    public class BrickValueReference: ValueType
    {
        public string BrickId { get; set; }

        public override string Type { get { return "brick"; } }
    }
}
