/*
 * Exposes the fixed Period of a PeriodValue definition as a watcher. Value changes only when Init
 * copies the definition's Period in.
 */
using System;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class PeriodValueWatcher : IValueWatcher<Period>
    {
        private Period value;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
                throw new ArgumentNullException(nameof(valueType));
            if(targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));
            // A definition that is not a PeriodValue makes this cast throw.
            Value = ((PeriodValue) valueType).Value;
        }

        public Period Value
        {
            get => value;
            private set
            {
                // Uses Period's == operator, so an equal Period raises no event.
                if(value == this.value)
                    return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        public event Action ValueChanged;
    }
}
