/*
 * Watches a condition that compares two LocalDateTime values and exposes the comparison as a bool
 * result. Init casts the condition, then has the logic factory create a LocalDateTime? watcher for
 * the left side and one for the right. It subscribes ChildChanged to each watcher and invokes
 * ChildChanged once at the end. On each recalculation, CalcValue takes both watchers' present
 * values and the condition's Op and evaluates them with nullable comparison operators.
 */
using System;
using System.Linq.Expressions;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class LocalDateTimeCompareWatcher : CompareWatcherBase {
        
        private IValueWatcher<LocalDateTime?>? left;
        /// <summary>
        /// Holds the cast condition from Init. Only its Op is used after setup.
        /// </summary>
        private LocalDateTimeCompareCondition cc;
        private IValueWatcher<LocalDateTime?>? right;
        
        /// <inheritdoc />
        public LocalDateTimeCompareWatcher(ILogicFactory logicFactory) : base(logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <inheritdoc />
        public override void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // Fails with InvalidCastException if the condition is not a
            // LocalDateTimeCompareCondition, so nothing has been subscribed yet at that point.
            this.cc = (LocalDateTimeCompareCondition) condition;
            left = logicFactory.CreateValueWatcher<LocalDateTime?>(
                EnsureNotNull.ForArgumentMember(() => cc.Left, nameof(condition)),
                targetModule);

            // Subscribed before the right watcher exists, so a change on the left side during the
            // rest of Init already reaches ChildChanged.
            left.ValueChanged += ChildChanged;

            right = logicFactory.CreateValueWatcher<LocalDateTime?>(
                EnsureNotNull.ForArgumentMember(() => cc.Right, nameof(condition)),
                targetModule);

            right.ValueChanged += ChildChanged;
            // Gives the watcher its first result from the operands as they are right after both
            // watchers are built.
            ChildChanged();
        }

        /// <inheritdoc />
        protected override bool? CalcValue() {
            var l = EnsureNotNull.For(() => left).Value;
            var r = EnsureNotNull.For(() => right).Value;
            var op = EnsureNotNull.For(() => cc).Op;
            bool res;

            // The operands are LocalDateTime?, so lifted semantics apply. For example, with the
            // left operand null and the right operand set, Eq gives false, Ne gives true, and Gt,
            // Lt, Ge and Le all give false.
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
                    res = l > r || l == r;
                    break;
                case CompareConditionBase.OperationEnum.Lt:
                    res = l < r;
                    break;
                case CompareConditionBase.OperationEnum.Le:
                    // Le is < or ==, so two null operands give true only through equality of the
                    // two nulls.
                    res = l < r || l == r;
                    break;
                default:
                    // Any Op that none of the cases match ends here with an exception instead of a
                    // result.
                    throw new ArgumentOutOfRangeException();
            }
            // Always a non-null bool at this point, because every case assigns res.
            return res;
        }
    }
}
