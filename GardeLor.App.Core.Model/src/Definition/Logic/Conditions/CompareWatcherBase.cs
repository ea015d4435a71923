/*
 * Base for comparison watchers that expose a nullable boolean result. Subclasses implement Init to
 * build operand watchers and wire their events to ChildChanged, and CalcValue to compute the
 * result. The Value setter raises ValueChanged only when the computed result differs from the
 * previous one.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Model.Definition.Logic.Conditions
{
    public abstract class CompareWatcherBase : IValueWatcher<bool?>
    {
        protected ILogicFactory logicFactory;

        protected CompareWatcherBase(ILogicFactory logicFactory)
        {
            this.logicFactory = logicFactory;
        }

        public event Action ValueChanged = default!;

        private bool? value;
        public bool? Value
        {
            get => value;
            private set
            {
                if (this.value.Equals(value)) return;
                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        protected abstract bool? CalcValue();

        protected void ChildChanged()
        {
            Value = CalcValue();
        }

        public abstract void Init(ValueTypeBase valueType, IModule targetModule);
    }
}
