/*
 * Combines any number of child conditions with a logical AND over nullable booleans and keeps the
 * result current. AndCondition is the definition node, and its attribute links it to AndWatcher.
 * Init turns each child definition into a watcher, subscribes to it and computes the first result.
 * Every child change recomputes the whole AND, and ValueChanged is raised only when the result
 * actually differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac.Core.Registration;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    [ValueTypeBase.Implementation("op_and", typeof(AndWatcher))]
    public class AndCondition : ValueTypeBase
    {
        public string Op => "and";

        public IList<ValueTypeBase> V { get; set; } = default!;

        public override string GetInstanceKey()
        {
            // Yields "op_and", the same key the Implementation attribute registers.
            return "op_" + Op;
        }
    }

    public class AndWatcher : IValueWatcher<bool?>
    {
        public event Action ValueChanged = default!;

        private bool? value;
        public bool? Value
        {
            get => value;
            private set
            {
                // Recomputations that give the same nullable result are swallowed here, so parents
                // are notified only on a real change.
                if (this.value.Equals(value)) return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        private AndCondition and = default!;
        private List<IValueWatcher> watchers = default!;
        private readonly ILogicFactory logicFactory;

        public AndWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null)
            {
                throw new ArgumentNullException(nameof(logicFactory));
            }

            this.logicFactory = logicFactory;
        }

        public void Init(ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }
            if (targetModule == null)
            {
                throw new ArgumentNullException(nameof(targetModule));
            }

            and = (AndCondition)condition;

            watchers = EnsureNotNull.ForArgumentMember<IList<ValueTypeBase>>(() => and.V, nameof(condition)).Select(c =>
            {
                try
                {
                    // Each child is first built as a condition watcher. If the factory throws
                    // ComponentNotRegisteredException, the child is built as a value watcher
                    // instead.
                    var w = logicFactory.CreateConditionWatcher(c, targetModule);
                    w.ValueChanged += ChildChanged;
                    return (IValueWatcher)w;
                }
                catch (ComponentNotRegisteredException)
                {
                    var w = logicFactory.CreateValueWatcher<List<bool?>>(c, targetModule);
                    w.ValueChanged += ChildChanged;
                    return w;
                }
            }).ToList();
            Value = CalcValue();
        }

        private bool? CalcValue()
        {
            var values = EnsureNotNull.For(() => watchers).GetValues<bool?>().ToList();
            // Unknown children are ignored. The result is null only when no child has a value,
            // which includes an empty list. Otherwise every known child must be true. E.g. [true,
            // null, false] gives false, [true, null] gives true, and [null, null] gives null.
            if (values.All(v => !v.HasValue))
            {
                return null;
            }

            return values.All(v =>
            {
                if (!v.HasValue) return true;
                return v.Value;
            });
        }

        private void ChildChanged()
        {
            Value = CalcValue();
        }
    }
}
