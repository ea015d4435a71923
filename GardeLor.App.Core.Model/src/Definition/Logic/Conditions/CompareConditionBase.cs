/*
 * Shared definition shape for typed comparisons: an operator and two operand definitions. The
 * instance key is "ct_" plus the subclass's CompareType, e.g. "ct_date".
 */
namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    public abstract class CompareConditionBase : ValueTypeBase
    {
        public OperationEnum Op { get; set; } = default!;
        public ValueTypeBase Left { get; set; } = default!;
        public ValueTypeBase Right { get; set; } = default!;

        public abstract string CompareType { get; }

        public override string GetInstanceKey()
        {
            return "ct_" + CompareType;
        }

        public enum OperationEnum
        {
            Eq, Ne, Gt, Ge, Lt, Le
        }
    }
}
