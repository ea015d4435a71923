/*
 * Pairs a condition value with the action to take when it is true and when it is false.
 */
namespace GardeLor.App.Core.Model.Definition.Logic
{
    public class LogicProperty<TActionType>
    {
        public TActionType TrueAction { get; set; }
        public TActionType FalseAction { get; set; }
        public ValueTypeBase Condition { get; set; }
    }
}
