/*
 * Condition "op_empty" that tests whether the brick named by V is empty; GetInstanceKey returns
 * "op_empty", the same key its attribute registers.
 */
using GardeLor.App.Core.Model.Definition.Logic;

namespace GardeLor.App.Core.Services.BrickLogic
{
    [ValueTypeBase.Implementation("op_empty", typeof(EmptyWatcher))]
    public class EmptyCondition: ValueTypeBase
    {
        public string Op { get { return "empty"; } }

        public BrickValueReference V { get; set; }

        public override string GetInstanceKey()
        {
            return "op_" + Op;
        }
    }
}
