/*
 * Negates one child condition while keeping the unknown state. Init has the logic factory build a
 * condition watcher for V and subscribes ChildChanged to it. Each change recomputes the value, and
 * ValueChanged is raised only when the negated result actually differs from the previous one.
 */
using System;
using System.Linq.Expressions;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {
    /// <inheritdoc />
    public class NotWatcher : IValueWatcher<bool?> {

        /// <summary>
        /// Starts as null and stays null until Init sets the first computed value.
        /// </summary>
        private bool? value;
        private IValueWatcher<bool?>? childWatcher;
        private readonly ILogicFactory logicFactory;

        /// <inheritdoc />
        public event Action? ValueChanged;

        /// <inheritdoc />
        public NotWatcher(ILogicFactory logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            this.logicFactory = logicFactory;
        }

        /// <inheritdoc />
        public bool? Value {
            get => value;
            private set {
                // Nullable equality, so a repeat of null, or of the same bool, raises no event.
                if (value == this.value) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        /// <inheritdoc />
        public void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            var notCondition = (NotCondition) condition;

            childWatcher = logicFactory.CreateConditionWatcher(
                EnsureNotNull.ForArgumentMember(() => notCondition.V, nameof(condition)),
                targetModule);

            childWatcher.ValueChanged += ChildChanged;
            // Assigned through the setter, so the first non-null result already raises
            // ValueChanged for any handler subscribed before Init.
            Value = CalcValue();
        }

        private bool? CalcValue() {
            var c = EnsureNotNull.For(() => childWatcher).Value;

            // An unknown child stays unknown: null maps to null, and only true or false is
            // inverted.
            if (c == null)
                return null;

            return !c.Value;
        }

        /// <summary>
        /// Recomputes from the child's current value instead of inverting the stored one, so the
        /// result always matches the child.
        /// </summary>
        private void ChildChanged() {
            Value = CalcValue();
        }
    }

}
