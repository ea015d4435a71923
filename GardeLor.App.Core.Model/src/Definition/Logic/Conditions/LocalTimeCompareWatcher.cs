/*
 * Evaluates a time-of-day comparison condition and keeps the result current. Init gets a
 * LocalTime? watcher for each operand from the logic factory and routes both watchers' change
 * events into ChildChanged. It then runs ChildChanged once. CalcValue compares the two current
 * values with the operator stored on the condition. Because CalcValue depends on fields set in
 * Init, Init has to come first.
 */
using System;
using System.Linq.Expressions;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class LocalTimeCompareWatcher : CompareWatcherBase {

        /// <summary>
        /// Assigned by Init. CalcValue reads its Op each time it runs, so the operator is never
        /// stored separately.
        /// </summary>
        private LocalTimeCompareCondition cc;
        private IValueWatcher<LocalTime?>? left;
        private IValueWatcher<LocalTime?>? right;

        /// <inheritdoc />
        public LocalTimeCompareWatcher(ILogicFactory logicFactory) : base(logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <inheritdoc />
        public override void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // An explicit cast: any other condition type throws InvalidCastException before either
            // operand watcher is built.
            this.cc = (LocalTimeCompareCondition) condition;
            left = logicFactory.CreateValueWatcher<LocalTime?>(
                EnsureNotNull.ForArgumentMember(() => cc.Left, nameof(condition)),
                targetModule);

            left.ValueChanged += ChildChanged;

            right = logicFactory.CreateValueWatcher<LocalTime?>(
                EnsureNotNull.ForArgumentMember(() => cc.Right, nameof(condition)),
                targetModule);

            right.ValueChanged += ChildChanged;
            // One direct call to the shared handler, so the initial operand values are evaluated
            // without waiting for a change event.
            ChildChanged();
        }

        /// <inheritdoc />
        protected override bool? CalcValue() {
            var l = EnsureNotNull.For(() => left).Value;
            var r = EnsureNotNull.For(() => right).Value;
            var op = EnsureNotNull.For(() => cc).Op;
            bool res;

            // Lifted nullable operators decide the result. Two nulls count as equal, and any
            // ordering test with a null side is false.
            switch (op) {
                case CompareConditionBase.OperationEnum.Eq:
                    res = l == r;
                    break;
                case CompareConditionBase.OperationEnum.Ne:
                    res = l != r;
                    break;
                // LocalTime is ordered within a single day, so 23:00 > 01:00 is true, with no
                // wrapping past midnight.
                case CompareConditionBase.OperationEnum.Gt:
                    res = l > r;
                    break;
                case CompareConditionBase.OperationEnum.Ge:
                    // Two unset times satisfy Ge through the == branch. A single unset time does
                    // not.
                    res = l > r || l == r;
                    break;
                case CompareConditionBase.OperationEnum.Lt:
                    res = l < r;
                    break;
                case CompareConditionBase.OperationEnum.Le:
                    res = l < r || l == r;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Never null, since each case stores a plain bool.
            return res;
        }
    }
}
