/*
 * Tracks the current value of one brick and reports changes. Init takes a BrickValueReference and
 * starts a TriggerBrickWatcher on its BrickId with SetValue as the callback, then calls SetValue
 * once. After that, every callback recomputes Value, and ValueChanged fires only when the new
 * value differs from the old one.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Services.BrickLogic
{
    public class BrickValueWatcher<TReturn> : IValueWatcher<TReturn>
    {
        TriggerBrickWatcher<IValueRetriever<TReturn>> triggerBrickWatcher;

        public void Init(Model.Definition.Logic.ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null)
            {
                throw new ArgumentNullException(nameof(valueType));
            }

            if (targetModule == null)
            {
                throw new ArgumentNullException(nameof(targetModule));
            }

            var brickValueReference = (BrickValueReference)valueType;
            string brickId = EnsureNotNull.ForArgumentMember(() => brickValueReference.BrickId, nameof(valueType));
            triggerBrickWatcher = new TriggerBrickWatcher<IValueRetriever<TReturn>>(targetModule, brickId, SetValue);
            // Reads the current state right away; triggerBrickWatcher must be assigned first
            // because SetValue dereferences it.
            SetValue();
        }

        public event System.Action ValueChanged;

        private TReturn value;
        public TReturn Value
        {
            get => value;
            private set
            {
                // An unchanged value raises nothing: 5 followed by 5 is silent, while 5 followed
                // by 7 fires ValueChanged.
                if (EqualityComparer<TReturn>.Default.Equals(Value, value))
                {
                    return;
                }

                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        private void SetValue()
        {
            // An inactive brick yields default(TReturn), such as null or 0.
            if (!triggerBrickWatcher.IsActive)
            {
                Value = default;
            }
            else
            {
                Value = triggerBrickWatcher.TriggerBrick.GetValue();
            }
        }
    }
}
