/*
 * Turns a date comparison condition into a live three-state result. Init builds one LocalDate?
 * value watcher per operand through the logic factory, hooks ChildChanged to both, then calls
 * ChildChanged once. CalcValue reads both operands' current values and applies the condition's
 * operator to them. Init must run before CalcValue, because the fields that CalcValue reads stay
 * unset until then.
 */
using System;
using System.Linq.Expressions;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class LocalDateCompareWatcher : CompareWatcherBase {

        /// <summary>
        /// Set once in Init from the cast condition. CalcValue reads its Op again on every
        /// recalculation instead of caching it.
        /// </summary>
        private LocalDateCompareCondition cc;
        private IValueWatcher<LocalDate?>? left;
        private IValueWatcher<LocalDate?>? right;

        /// <inheritdoc />
        public LocalDateCompareWatcher(ILogicFactory logicFactory) : base(logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
        }

        /// <inheritdoc />
        public override void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // An explicit cast, so passing a condition of any other type throws
            // InvalidCastException here, before any watcher is created.
            this.cc = (LocalDateCompareCondition) condition;
            left = logicFactory.CreateValueWatcher<LocalDate?>(
                EnsureNotNull.ForArgumentMember(() => cc.Left, nameof(condition)),
                targetModule);

            left.ValueChanged += ChildChanged;

            right = logicFactory.CreateValueWatcher<LocalDate?>(
                EnsureNotNull.ForArgumentMember(() => cc.Right, nameof(condition)),
                targetModule);

            right.ValueChanged += ChildChanged;
            // Runs the handler the two children raise, once, so the starting operand values are
            // evaluated without waiting for either child to change.
            ChildChanged();
        }

        /// <inheritdoc />
        protected override bool? CalcValue() {
            var l = EnsureNotNull.For(() => left).Value;
            var r = EnsureNotNull.For(() => right).Value;
            var op = EnsureNotNull.For(() => cc).Op;
            bool res;

            // Every case uses C# lifted operators on LocalDate?. With both operands null, == is
            // true. With one operand null, == is false and != is true. Whenever either side is
            // null, < and > are false.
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
                    // Built from > or ==, so two unset operands give true through the == branch,
                    // while one unset operand gives false.
                    res = l > r || l == r;
                    break;
                case CompareConditionBase.OperationEnum.Lt:
                    res = l < r;
                    break;
                case CompareConditionBase.OperationEnum.Le:
                    res = l < r || l == r;
                    break;
                default:
                    // Reached only for an Op value outside the six handled members.
                    throw new ArgumentOutOfRangeException();
            }
            // Every branch assigns a plain bool, so this method never returns null, even when an
            // operand is unset.
            return res;
        }
    }
}
