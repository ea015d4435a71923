/*
 * Tracks one column of a data-set brick's current complex object and exposes it as TReturn. Init
 * stores the column id, starts a TriggerBrickWatcher on the brick with SetValue as its callback
 * and reads once. Each callback looks up colId and converts the raw value through CastValue.
 * ValueChanged fires only when the converted value differs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Services.BrickLogic
{
    public class ComplexBrickValueWatcher<TReturn> : IValueWatcher<TReturn>
    {
        TriggerBrickWatcher<DataSetBrickModule> triggerBrickWatcher;
        string colId;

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

            ComplexBrickValueReference val = (ComplexBrickValueReference)valueType;
            string brickId = EnsureNotNull.ForArgumentMember(() => val.BrickId, nameof(valueType));
            colId = EnsureNotNull.ForArgumentMember(() => val.ColId, nameof(valueType));
            triggerBrickWatcher = new TriggerBrickWatcher<DataSetBrickModule> (targetModule, brickId, SetValue);
            // Initial read; colId and triggerBrickWatcher must both be set before it.
            SetValue();
        }

        public event System.Action ValueChanged;

        private TReturn value;
        public TReturn Value
        {
            get => value;
            private set
            {
                if (EqualityComparer<TReturn>.Default.Equals(Value, value))
                {
                    return;
                }

                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Any value that can't be converted becomes default(TReturn) rather than throwing. JSON
        /// values are unwrapped first, and a Nullable&lt;T&gt; target is converted to T because
        /// Convert.ChangeType rejects Nullable types. Example: with TReturn int?, a JValue holding
        /// long 42 yields int 42, while the string "abc" (FormatException) and 3000000000
        /// (OverflowException) both give null.
        /// </summary>
        private static TReturn CastValue(object val)
        {
            if (val is JValue jval)
            {
                val = jval.Value;
            }

            if (val == null)
            {
                return default(TReturn);
            }

            try
            {
                Type targetType = Nullable.GetUnderlyingType(typeof(TReturn));
                if (targetType != null)
                {
                    return (TReturn)Convert.ChangeType(val, targetType);
                }
                else
                {
                    return (TReturn)Convert.ChangeType(val, typeof(TReturn));
                }
            }
            catch (Exception e) when (e is System.InvalidCastException || e is FormatException || e is OverflowException)
            {
                return default(TReturn);
            }
        }

        private void SetValue()
        {
            if (!triggerBrickWatcher.IsActive)
            {
                Value = default;
            }
            else
            {
                // A missing complex object gives null, which CastValue turns into default.
                object val = triggerBrickWatcher.TriggerBrick.CurrentComplexObject?[colId];
                Value = CastValue(val);
            }
        }
    }
}
