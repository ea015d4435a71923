/*
 * Produces a list with one value per iteration of a repeat group brick. It keeps a child value
 * watcher per iteration module and collects their values in iteration index order. Init resolves
 * the trigger brick from the reference's brick ID, subscribes to iteration list changes, then does
 * an initial bind. Init must run before anything reads RepeaterBrickModule, which dereferences the
 * trigger watcher. The list is empty while any brick in the trigger's parent chain is inactive,
 * and ValueChanged fires only when the new list differs element-wise from the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules.RepeaterGroup;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Services.BrickLogic
{
    public class RepeaterBrickValueWatcher<TReturn> : IValueWatcher<List<TReturn>>
    {
        private readonly ILogicFactory logicFactory;
        /// <summary>
        /// One watcher per iteration module; each watcher's ValueChanged is subscribed to SetValue
        /// for as long as it stays in this dictionary.
        /// </summary>
        private readonly Dictionary<IRepeatGroupIterationModule, IValueWatcher<TReturn>> watchers;
        private List<TReturn> value;
        private ValueTypeBase child;
        private TriggerBrickWatcher<RepeatGroupBrickModule> triggerBrickWatcher;

        public RepeaterBrickValueWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null)
                throw new ArgumentNullException(nameof(logicFactory));

            this.watchers = new Dictionary<IRepeatGroupIterationModule, IValueWatcher<TReturn>>();
            this.value = new List<TReturn>();
            this.logicFactory = logicFactory;
        }

        private RepeatGroupBrickModule RepeaterBrickModule
            => triggerBrickWatcher.TriggerBrick;

        #region IValueWatcher<List<TReturn>>

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
                throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));


            // A direct cast, so a value type of any other kind throws InvalidCastException here.
            var castValue = (RepeaterBrickValueReference) valueType;
            string triggerBrickId = EnsureNotNull.ForArgumentMember(() => castValue.BrickId, nameof(valueType));
            this.child = EnsureNotNull.ForArgumentMember(() => castValue.Child, nameof(valueType));

            // The trigger watcher calls SetValue when the brick module changes or when any brick
            // in its chain toggles activity.
            this.triggerBrickWatcher = new TriggerBrickWatcher<RepeatGroupBrickModule>(targetModule, triggerBrickId, SetValue);

            this.RepeaterBrickModule.IterationListChanged += RebindWatchers;

            // Builds watchers for the iterations that already exist. With none, changed stays
            // false and Value keeps its initial empty list.
            RebindWatchers(null, null);
        }
        
        private void RebindWatchers(object sender, EventArgs e)
        {
            var changed = false;

            // Iterates over a snapshot of the keys so that removing entries inside the loop does
            // not break enumeration.
            foreach (var module in this.watchers.Keys.ToList())
            {
                if (!this.RepeaterBrickModule.Iterations.Contains(module))
                {
                    // Unsubscribing before removal stops a dropped iteration from triggering
                    // further recomputes.
                    this.watchers[module].ValueChanged -= SetValue;
                    this.watchers.Remove(module);
                    changed = true;
                }
            }

            foreach (var module in this.RepeaterBrickModule.Iterations)
            {
                if (!this.watchers.ContainsKey(module))
                {
                    // The child value reference is evaluated against this iteration module, not
                    // against the target module.
                    var valueWatcher = this.logicFactory.CreateValueWatcher<TReturn>(this.child, module);
                    valueWatcher.ValueChanged += SetValue;
                    this.watchers.Add(module, valueWatcher);
                    changed = true;
                }
            }

            // Recomputes only when the set of iterations changed; value changes inside an
            // iteration arrive through each watcher's own subscription.
            if (changed)
                SetValue();
        }

        private void SetValue()
        {
            // Iterations with index -1 are left out and the rest are ordered by index. For
            // example, indices 2, 0, -1, 1 give the values of 0, 1 and 2, three items.
            if (!EnsureNotNull.For(() => this.triggerBrickWatcher).IsActive)
                this.Value = new List<TReturn>();
            else
                Value = this.watchers.Where(pair => pair.Key.Index != -1).OrderBy(pair => pair.Key.Index).Select(pair => pair.Value).Select(watcher => watcher.Value).ToList();
        }

        public event Action ValueChanged;

        public List<TReturn> Value
        {
            get { return this.value; }
            private set
            {
                // SequenceEqual uses default equality; when the contents match, the old instance
                // is kept and no event is raised.
                if (this.value.SequenceEqual(value))
                    return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        #endregion IValueWatcher<List<TReturn>>
    }
}
