/*
 * Exposes the literal of a StringValue definition as a watcher. Value changes only when Init
 * copies the definition's string in.
 */
using System;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class StringValueWatcher : IValueWatcher<string>
    {
        private string value;

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
                throw new ArgumentNullException(nameof(valueType));
            if(targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));
            Value = ((StringValue) valueType).Value;
        }

        public string Value
        {
            // Normalizes on every read, while the field and the change check use the raw string.
            // Two strings that differ only in normalization form therefore raise an event but read
            // the same.
            get => value?.Normalize();
            private set
            {
                if(value == this.value)
                    return;
                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        public event Action ValueChanged;
    }
}
