/*
 * Resolves a brick module by ID from a target module and reports whether that brick and every
 * brick module among its ancestors are active. The constructor gathers the chain by walking Parent
 * links from the trigger brick, keeping only brick modules. It subscribes the supplied callback to
 * the trigger's BrickModuleChanged and to IsActiveChanged on each brick in the chain. The callback
 * therefore runs on a content change or on any activity change along the chain. The non-generic
 * subclass fixes the module type to IBrickModuleWithDataField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Services.BrickLogic
{
    public class TriggerBrickWatcher<TBrickModule> where TBrickModule : IBrickModuleWithDataField
    {
        public TriggerBrickWatcher(IModule targetModule, string triggerBrickId, Action valueChanged)
        {
            if (targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));
            if (triggerBrickId == null)
                throw new ArgumentNullException(nameof(triggerBrickId));
            if (valueChanged == null)
                throw new ArgumentNullException(nameof(valueChanged));

            // Adapts the parameterless callback to the EventHandler signature that IsActiveChanged
            // expects.
            void NotifyValueChanged(object sender, EventArgs args)
            {
                valueChanged();
            }

            this.TriggerBrick = targetModule.GetTriggerBrickModule<TBrickModule>(triggerBrickId);
            // The chain starts at the trigger brick itself when it is a brick module, so its own
            // activity counts too.
            this.ActivityTriggers = GetActivityTriggers(this.TriggerBrick).Where(m => m != null).ToList();

            this.TriggerBrick.BrickModuleChanged += valueChanged;
            foreach (var activityTrigger in this.ActivityTriggers)
            {
                activityTrigger.IsActiveChanged += NotifyValueChanged;
            }
        }

        /// <summary>
        /// All returns true for an empty list, so a chain without brick modules counts as active.
        /// </summary>
        public bool IsActive
            => this.ActivityTriggers.All(m => m.IsActive);

        public TBrickModule TriggerBrick { get; }

        private List<IBrickModule> ActivityTriggers { get; }
        
        private static IEnumerable<IBrickModule> GetActivityTriggers(IModule valueTrigger)
        {
            // Walks upward until a module has no parent; modules that are not brick modules are
            // skipped but the walk continues past them.
            for (var module = valueTrigger; module != null; module = module.Parent)
            {
                if (module is IBrickModule brickModule)
                    yield return brickModule;
            }
        }
    }

    public class TriggerBrickWatcher : TriggerBrickWatcher<IBrickModuleWithDataField>
    {
        public TriggerBrickWatcher(IModule targetModule, string triggerBrickId, Action valueChanged)
            : base(targetModule, triggerBrickId, valueChanged)
        {
            if (targetModule == null)
                throw new ArgumentNullException(nameof(targetModule));
            if (triggerBrickId == null)
                throw new ArgumentNullException(nameof(triggerBrickId));
            if (valueChanged == null)
                throw new ArgumentNullException(nameof(valueChanged));
        }
    }
}
