/*
 * Compares two nullable boolean operands for equality or inequality and keeps the outcome current.
 * BoolCompareCondition holds the operator and the two operand definitions, and its attribute links
 * it to BoolCompareWatcher. Init builds a watcher per operand, subscribes to both and computes the
 * first result. Any operand change recomputes the comparison, and ValueChanged fires only when the
 * result changes.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    [ValueTypeBase.Implementation("ct_bool", typeof(BoolCompareWatcher))]
    public class BoolCompareCondition : ValueTypeBase
    {
        public OperationEnum Op { get; set; } = default!;
        public ValueTypeBase Left { get; set; } = default!;
        public ValueTypeBase Right { get; set; } = default!;

        public string CompareType => "bool";

        public override string GetInstanceKey()
        {
            // Gives "ct_bool", matching the Implementation attribute key.
            return "ct_" + CompareType;
        }
        public enum OperationEnum
        {
            Eq, Ne
        }
    }

    public class BoolCompareWatcher : IValueWatcher<bool?>
    {
        private readonly ILogicFactory logicFactory;
        private BoolCompareCondition bcc = default!;
        private IValueWatcher<bool?> left = default!;
        private IValueWatcher<bool?> right = default!;

        public event Action ValueChanged = default!;

        public BoolCompareWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null)
            {
                throw new ArgumentNullException(nameof(logicFactory));
            }

            this.logicFactory = logicFactory;
        }

        bool? value;
        public bool? Value
        {
            get => value;
            private set {
                if (this.value.Equals(value)) return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        public void Init(ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }
            if (targetModule == null)
            {
                throw new ArgumentNullException(nameof(targetModule));
            }

            bcc = (BoolCompareCondition)condition;

            var vl = EnsureNotNull.ForArgumentMember<ValueTypeBase>(() => bcc.Left, nameof(condition));
            var vr = EnsureNotNull.ForArgumentMember<ValueTypeBase>(() => bcc.Right, nameof(condition));

            // Both operands are watched as bool?. The subscriptions are made before the first
            // CalcValue, so later changes on either side are picked up.
            left = logicFactory.CreateValueWatcher<bool?>(vl, targetModule);
            left.ValueChanged += ChildChanged;
            right = logicFactory.CreateValueWatcher<bool?>(vr, targetModule);
            right.ValueChanged += ChildChanged;

            Value = CalcValue();
        }
        /// <summary>
        /// The result is never null: nullable operands are compared with lifted ==, so null equals
        /// null and null differs from both true and false. E.g. left null, right false: Eq gives
        /// false and Ne gives true.
        /// </summary>
        private bool CalcValue()
        {
            var vl = EnsureNotNull.For(() => left).Value;
            var vr = EnsureNotNull.For(() => right).Value;
            var op = EnsureNotNull.For(() => bcc).Op;

            switch (op)
            {
                case BoolCompareCondition.OperationEnum.Eq:
                    return vl == vr;
                case BoolCompareCondition.OperationEnum.Ne:
                    return !(vl == vr);
                default:
                    // Reached only for an Op value other than Eq and Ne, such as an integer cast
                    // into the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }
        private void ChildChanged()
        {
            Value = CalcValue();
        }
    }
}
