/*
 * Compares two period values. PeriodCompareCondition carries the operator and operands under the
 * key "ct_period", and PeriodCompareWatcher watches both operands and recomputes the comparison
 * whenever either one changes.
 */
using Autofac;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    [ValueTypeBase.Implementation("ct_period", typeof(PeriodCompareWatcher))]
    public class PeriodCompareCondition : CompareConditionBase
    {
        public override string CompareType => "period";
    }

    public class PeriodCompareWatcher : CompareWatcherBase
    {
        private PeriodCompareCondition cc;
        private IValueWatcher<Period> left;
        private IValueWatcher<Period> right;

        public PeriodCompareWatcher(ILogicFactory logicFactory) : base(logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        public override void Init(ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            this.cc = (PeriodCompareCondition)condition;
            var lc = EnsureNotNull.ForArgumentMember(() => this.cc.Left, nameof(condition));
            var rc = EnsureNotNull.ForArgumentMember(() => this.cc.Right, nameof(condition));
            this.left = this.logicFactory.CreateValueWatcher<Period>(lc, targetModule);
            this.left.ValueChanged += this.ChildChanged;
            this.right = this.logicFactory.CreateValueWatcher<Period>(rc, targetModule);
            this.right.ValueChanged += this.ChildChanged;
            // Computes the initial result once both children are subscribed.
            this.ChildChanged();
        }

        protected override bool? CalcValue()
        {
            var op = EnsureNotNull.For(() => this.cc).Op;
            // Normalize turns weeks into days and carries smaller time units upward, so PT90M and
            // PT1H30M compare equal under Eq; years and months are left as they are.
            var lv = EnsureNotNull.For(() => this.left).Value?.Normalize();
            var rv = EnsureNotNull.For(() => this.right).Value?.Normalize();
            var ls = lv?.GetDefaultSeconds();
            var rs = rv?.GetDefaultSeconds();
            switch (op)
            {
                case CompareConditionBase.OperationEnum.Eq:
                    // Equality compares the normalized periods themselves, so two null operands
                    // are equal and a single null operand makes Ne true.
                    return Equals(lv, rv);
                case CompareConditionBase.OperationEnum.Ne:
                    return !Equals(lv, rv);
                case CompareConditionBase.OperationEnum.Gt:
                    // Ordering uses lifted nullable comparison on the seconds totals. If either
                    // side is null, Gt and Lt give false rather than null, while Ge and Le give
                    // true when both sides are null because ls == rs then holds.
                    return ls > rs;
                case CompareConditionBase.OperationEnum.Ge:
                    return ls > rs || ls == rs;
                case CompareConditionBase.OperationEnum.Lt:
                    return ls < rs;
                case CompareConditionBase.OperationEnum.Le:
                    return ls < rs || ls == rs;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
