/*
 * Condition "op_notempty" that tests whether the brick named by V holds a value; GetInstanceKey
 * returns "op_notempty", matching its attribute key.
 */
using GardeLor.App.Core.Model.Definition.Logic;

namespace GardeLor.App.Core.Services.BrickLogic
{
    [ValueTypeBase.Implementation("op_notempty", typeof(NotEmptyWatcher))]
    public class NotEmptyCondition: ValueTypeBase
    {
        public string Op { get { return "notempty"; } }
        
        public BrickValueReference V { get; set; }

        public override string GetInstanceKey()
        {
            return "op_" + Op;
        }
    }
}
