/*
 * Evaluates an if-then-else formula by combining child watchers: Init creates a condition watcher
 * plus watchers for the then branch and the optional else branch, subscribes to each one, and
 * recomputes whenever any of them changes. The result is the then value when the condition is
 * exactly true, and the else value otherwise. Value is not meaningful until Init has run.
 */
using GardeLor.App.Core.Model.Definition.Logic.Values;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public class IfOperationWatcher<TReturn> : IValueWatcher<TReturn>
    {
        private TReturn value;

        private readonly ILogicFactory logicFactory;
        private IValueWatcher<bool?> ifWatcher;
        private IValueWatcher<TReturn> thenWatcher;
        private IValueWatcher<TReturn> elseWatcher;


        public IfOperationWatcher(ILogicFactory logicFactory)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));

            this.logicFactory = logicFactory;
        }

        public void Init(ValueTypeBase valueType, IModule targetModule)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            {
                var val = (IfOperation) valueType;
                // If and Then are required, so a formula that lacks either fails here; Else may be
                // left out.
                ValueTypeBase conditionType = EnsureNotNull.ForArgumentMember(() => val.If, nameof(valueType));
                ValueTypeBase thenType = EnsureNotNull.ForArgumentMember(() => val.Then, nameof(valueType));

                ifWatcher = logicFactory.CreateConditionWatcher(conditionType, targetModule);
                ifWatcher.ValueChanged += SetValue;

                thenWatcher = logicFactory.CreateValueWatcher<TReturn>(thenType, targetModule);
                thenWatcher.ValueChanged += SetValue;

                if (val.Else != null)
                {
                    elseWatcher = logicFactory.CreateValueWatcher<TReturn>(val.Else, targetModule);
                    elseWatcher.ValueChanged += SetValue;
                }
            }

            // Computes the starting value, so Value is set even if no child ever changes
            // afterwards.
            SetValue();
        }

        private void SetValue()
        {
            Value = CalcValue();
        }

        private TReturn CalcValue()
        {
            // Comparing with true treats a null condition as false. Example: condition null, then
            // 5 and no else gives default, which is 0 for int and null for a nullable type.
            if (ifWatcher?.Value == true) return thenWatcher != null ? thenWatcher.Value : default;

            return elseWatcher != null ? elseWatcher.Value : default;
        }

        public event Action ValueChanged;

        public TReturn Value
        {
            get => value;
            // There is no equality check here, so ValueChanged fires on every recompute, including
            // one set off by the branch that is not selected.
            private set
            {

                this.value = value;

                ValueChanged?.Invoke();
            }
        }
    }
}
