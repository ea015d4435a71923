/*
 * Watches a constant boolean: Init copies the value from a BoolValue, and the private setter
 * raises ValueChanged only when the value really differs.
 */
using GardeLor.App.Core.Model.BrickModules;
using System;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class BoolValueWatcher : IValueWatcher<bool?>
    {
        private bool? value;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // A valueType that is not a BoolValue throws InvalidCastException here.
            Value = ((BoolValue)valueType).Value;
        }

        public bool? Value
        {
            get => value;
            private set
            {
                // Before Init the value is null, so the first Init raises ValueChanged even when
                // the constant is false.
                if (value == this.value) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        public event Action ValueChanged;
    }
}
