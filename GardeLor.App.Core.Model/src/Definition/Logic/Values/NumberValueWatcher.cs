/*
 * Watches a constant number: Init copies the NumberValue into a nullable double, which is null
 * before Init, and the setter raises ValueChanged only when AboutEquals finds the new value
 * different.
 */
using GardeLor.App.Core.Model.BrickModules;
using System;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class NumberValueWatcher : IValueWatcher<double?>
    {
        private double? value;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));

            // A valueType that is not a NumberValue throws InvalidCastException here.
            Value = ((NumberValue)valueType).Value;
        }

        public double? Value
        {
            get => value;
            private set
            {
                if (value.AboutEquals(this.value)) return;

                this.value = value;
                ValueChanged?.Invoke();
            }
        }

        public event Action ValueChanged;
    }
}
