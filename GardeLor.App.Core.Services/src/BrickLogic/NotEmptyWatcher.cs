/*
 * Evaluates a NotEmptyCondition as a nullable bool that is true while the referenced brick is not
 * empty, the inverse of EmptyWatcher. Init takes the brick id from the condition's V, starts a
 * TriggerBrickWatcher that calls SetValue on changes, and evaluates once. ValueChanged fires only
 * on a changed result.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.Ensure;

namespace GardeLor.App.Core.Services.BrickLogic
{
    public class NotEmptyWatcher : IValueWatcher<bool?>
    {
        TriggerBrickWatcher triggerBrickWatcher;

        public void Init(Model.Definition.Logic.ValueTypeBase condition, IModule targetModule)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }

            if (targetModule == null)
            {
                throw new ArgumentNullException(nameof(targetModule));
            }

            var emptyCondition = (NotEmptyCondition)condition;
            BrickValueReference emptyConditionV = EnsureNotNull.ForArgumentMember(() => emptyCondition.V, nameof(condition));
            string brickId = EnsureNotNull.ForArgumentMember(() => emptyConditionV.BrickId, nameof(condition));
            triggerBrickWatcher = new TriggerBrickWatcher(targetModule, brickId, SetValue);
            // Runs after triggerBrickWatcher is assigned, because SetValue reads it.
            SetValue();
        }

        public event Action ValueChanged;

        private bool? value;
        public bool? Value
        {
            get => value;
            private set
            {
                // Starting from null, the first true or false result raises ValueChanged.
                if (Value == value)
                {
                    return;
                }

                this.value = value;
                this.ValueChanged?.Invoke();
            }
        }

        private void SetValue()
        {
            if (!triggerBrickWatcher.IsActive)
            {
                // An inactive brick counts as not filled, matching EmptyWatcher's true.
                Value = false;
            }
            else
            {
                Value = !triggerBrickWatcher.TriggerBrick.IsValueEmpty;
            }
        }
    }
}
