using System;
using System.Linq.Expressions;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class OffsetDateTimeCompareWatcher : CompareWatcherBase {
        private IValueWatcher<OffsetDateTime?>? left;
        private OffsetDateTimeCompareCondition ncc;
        private IValueWatcher<OffsetDateTime?>? right;
        
        /// <inheritdoc />
        public OffsetDateTimeCompareWatcher(ILogicFactory logicFactory) : base(logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <inheritdoc />
        public override void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            this.ncc = (OffsetDateTimeCompareCondition) condition;
            left = logicFactory.CreateValueWatcher<OffsetDateTime?>(
                EnsureNotNull.ForArgumentMember(() => ncc.Left, nameof(condition)),
                targetModule);

            left.ValueChanged += ChildChanged;

            right = logicFactory.CreateValueWatcher<OffsetDateTime?>(
                EnsureNotNull.ForArgumentMember(() => ncc.Right, nameof(condition)),
                targetModule);

            right.ValueChanged += ChildChanged;
            ChildChanged();
        }

        /// <inheritdoc />
        protected override bool? CalcValue() {
            // Each side is converted to an Instant, so only the point in time is compared and the
            // offset is ignored. For example, 10:00+02:00 equals 08:00+00:00.
            var lodt = EnsureNotNull.For(() => left).Value;
            var l = lodt?.ToInstant();
            var rodt = EnsureNotNull.For(() => right).Value;
            var r = rodt?.ToInstant();
            var op = EnsureNotNull.For(() => ncc).Op;
            bool res;

            switch (op) {
                case CompareConditionBase.OperationEnum.Eq:
                    res = l == r;
                    break;
                case CompareConditionBase.OperationEnum.Ne:
                    res = l != r;
                    break;
                case CompareConditionBase.OperationEnum.Gt:
                    res = l > r;
                    break;
                case CompareConditionBase.OperationEnum.Ge:
                    // With lifted nullable Instants, two nulls satisfy Eq, Ge and Le. A single
                    // null makes Eq, Gt, Ge, Lt and Le false and Ne true.
                    res = l > r || l == r;
                    break;
                case CompareConditionBase.OperationEnum.Lt:
                    res = l < r;
                    break;
                case CompareConditionBase.OperationEnum.Le:
                    res = l < r || l == r;
                    break;
                default:
                    // Only an Op outside the six handled members ends here.
                    throw new ArgumentOutOfRangeException();
            }
            return res;
        }
    }
}
