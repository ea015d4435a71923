/*
 * Three-valued OR over child conditions. Init builds one watcher per child of the OrCondition and
 * subscribes to each, and every child change recomputes the result, raising ValueChanged only when
 * the result actually differs. Init must run before Value means anything.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    public class OrWatcher : IValueWatcher<bool?>
    {
        private bool? value;
        private List<IValueWatcher> watchers;
        private readonly ILogicFactory logicFactory;

        public event Action ValueChanged;

        public OrWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            this.logicFactory = logicFactory;
        }

        public bool? Value
        {
            get => value;
            private set
            {
                if (value == this.value) return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        public void Init(ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null) throw new ArgumentNullException(nameof(condition));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            var or = (OrCondition)condition;
            // Each child is first tried as a condition watcher; if the factory has no registration
            // for it, it is watched instead as a value producing a list of nullable booleans.
            this.watchers = EnsureNotNull.ForArgumentMember(() => or.V, nameof(condition)).Select<ValueTypeBase, IValueWatcher>(c => {
                try
                {
                    var bw = this.logicFactory.CreateConditionWatcher(c, targetModule);
                    bw.ValueChanged += this.ChildChanged;
                    return bw;
                }
                catch (Autofac.Core.Registration.ComponentNotRegisteredException)
                {
                    var bw = this.logicFactory.CreateValueWatcher<List<bool?>>(c, targetModule);
                    bw.ValueChanged += this.ChildChanged;
                    return bw;
                }
            }).ToList();
            this.Value = this.CalcValue();
        }

        private bool? CalcValue()
        {
            var values = EnsureNotNull.For(() => this.watchers).GetValues<bool?>().ToList();
            // All-null, including having no children at all, gives null. Otherwise any true gives
            // true, so [null, false] is false and [null, true] is true.
            if (values.All(v => !v.HasValue)) return null;
            return values.Any(v => v.GetValueOrDefault());
        }

        private void ChildChanged()
        {
            this.Value = this.CalcValue();
        }
    }
}
