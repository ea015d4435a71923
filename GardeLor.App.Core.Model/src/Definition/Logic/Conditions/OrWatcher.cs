/*
 * Defines an OR condition over a list of values, together with the watcher that evaluates it in
 * three states. Init turns each entry of V into a child watcher, subscribes ChildChanged to every
 * child, and sets the first value. Any child change recomputes across all children: CalcValue
 * folds their current values into a ConditionChainState and maps that state to true, false or
 * null. The Value setter raises ValueChanged only when the result actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions {

    /// <inheritdoc />
    [ValueTypeBase.Implementation("op_or", typeof(OrWatcher))]
    public class OrCondition : ValueTypeBase {

        /// <inheritdoc />
        public string Op => "or";

        /// <summary>
        /// Values to or
        /// </summary>
        public IList<ValueTypeBase> V { get; set; }

        /// <inheritdoc />
        public override string GetInstanceKey() {
            // Gives "op_or", which matches the registration key on the attribute.
            return "op_" + Op;
        }
    }


    /// <inheritdoc />
    public class OrWatcher : IValueWatcher<bool?> {
        private bool? value;
        /// <summary>
        /// Filled once in Init with a fixed array, and CalcValue reads it on every recalculation.
        /// It can mix condition watchers with List&lt;bool?&gt; value watchers, so it is typed as
        /// the non-generic IValueWatcher.
        /// </summary>
        private IList<IValueWatcher>? childWatchers;
        private readonly ILogicFactory logicFactory;

        /// <inheritdoc />
        public event Action? ValueChanged;

        /// <inheritdoc />
        public OrWatcher(ILogicFactory logicFactory) {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            this.logicFactory = logicFactory;
        }

        /// <inheritdoc />
        public bool? Value {
            get => value;
            private set {
                // Nullable comparison: null to null, or the same bool again, leaves the value
                // unchanged and raises no event.
                if (value == this.value) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        /// <inheritdoc />
        public void Init(ValueTypeBase condition, IModule targetModule) {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            var notCondition = (OrCondition) condition;

            // ToArray creates and subscribes all child watchers once, here; a lazy sequence would
            // create new watchers on every enumeration. A child with no condition watcher
            // registered is watched as a value of type List<bool?> instead (as in AndWatcher).
            childWatchers = EnsureNotNull
                .ForArgumentMember(() => notCondition.V).Select<ValueTypeBase, IValueWatcher>(vtb => {
                    try {
                        var watcher = logicFactory.CreateConditionWatcher( 
                            vtb,
                            targetModule);

                        watcher.ValueChanged += () => ChildChanged();
                        return watcher;
                    }
                    catch (Autofac.Core.Registration.ComponentNotRegisteredException) {
                        var watcher = logicFactory.CreateValueWatcher<List<bool?>>(vtb, targetModule);
                        watcher.ValueChanged += () => ChildChanged();
                        return watcher;
                    }
                }).ToArray();
            
            Value = CalcValue();
        }

        private bool? CalcValue() {
            // Reads each child's value as bool? through GetValues and folds the values in list
            // order, starting from Initial.
            var res = EnsureNotNull.For(() => childWatchers)
                .GetValues<bool?>()
                .Aggregate(ConditionChainState.Initial, (cs, val) => {
                    // Found sticks once reached, because any true wins. Otherwise false or a
                    // previous NotFound gives NotFound, and a null only reaches
                    // AtLeastOneIncomplete when no false came before it. For example, [null,
                    // false] gives NotFound, [null, true] gives Found, and [null] gives
                    // AtLeastOneIncomplete.
                    return
                        cs == ConditionChainState.Found || val == true ? ConditionChainState.Found :
                        cs == ConditionChainState.NotFound || val == false ? ConditionChainState.NotFound :
                        ConditionChainState.AtLeastOneIncomplete;
                });

            // Maps the fold result to three states. An empty V leaves the state at Initial, which
            // none of the three branches match, so the throw is reached.
            return
                res == ConditionChainState.Found ? true :
                res == ConditionChainState.NotFound ? false :
                res == ConditionChainState.AtLeastOneIncomplete ? null :
                throw new ArgumentOutOfRangeException();
        }

        private void ChildChanged() {
            Value = CalcValue();
        }
    }


    ///<remarks>
    /// Found > NotFound > AtLeastOneIncomplete > Initial
    /// </remarks>
    public enum ConditionChainState {
        /// <summary>
        /// The members get the default values 0 to 3. CalcValue compares states only for equality,
        /// so the ranking in the remark comes from the branch order in the Aggregate lambda, not
        /// from these numbers.
        /// </summary>
        Found,
        NotFound,
        AtLeastOneIncomplete,
        Initial
    }

}
