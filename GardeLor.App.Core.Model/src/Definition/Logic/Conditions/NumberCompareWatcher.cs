using System;
using System.Linq.Expressions;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class NumberCompareWatcher : CompareWatcherBase {

        private NumberCompareCondition ncc;
        private IValueWatcher<double?>? left;
        private IValueWatcher<double?>? right;

        /// <inheritdoc cref="CompareWatcherBase" />
        public NumberCompareWatcher(ILogicFactory logicFactory) : base(logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <inheritdoc />
        public override void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            this.ncc = (NumberCompareCondition) condition;
            left = logicFactory.CreateValueWatcher<double?>(
                EnsureNotNull.ForArgumentMember(() => ncc.Left, nameof(condition)),
                targetModule);

            left.ValueChanged += ChildChanged;

            right = logicFactory.CreateValueWatcher<double?>(
                EnsureNotNull.ForArgumentMember(() => ncc.Right, nameof(condition)),
                targetModule);

            right.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <inheritdoc />
        protected override bool? CalcValue() {
            // Equality goes through AboutEquals instead of == so near-equal doubles count as
            // equal. Gt and Lt use plain lifted comparison, so a null side makes them false.
            var l = EnsureNotNull.For(() => left).Value;
            var r = EnsureNotNull.For(() => right).Value;
            var op = EnsureNotNull.For(() => ncc).Op;
            bool res;

            switch (op) {
                case CompareConditionBase.OperationEnum.Eq:
                    res = l.AboutEquals(r);
                    break;
                case CompareConditionBase.OperationEnum.Ne:
                    res = !l.AboutEquals(r);
                    break;
                case CompareConditionBase.OperationEnum.Gt:
                    res = l > r;
                    break;
                case CompareConditionBase.OperationEnum.Ge:
                    // Ge and Le add AboutEquals so a value that Eq treats as equal also satisfies
                    // them; a strict >= could disagree with Eq.
                    res = l > r || l.AboutEquals(r);
                    break;
                case CompareConditionBase.OperationEnum.Lt:
                    res = l < r;
                    break;
                case CompareConditionBase.OperationEnum.Le:
                    res = l < r || l.AboutEquals(r);
                    break;
                default:
                    // Reached only for an Op outside the six handled members.
                    throw new ArgumentOutOfRangeException();
            }
            return res;
        }
    }
}
