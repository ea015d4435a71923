/*
 * Finds the module with a data field whose Brick.BrickId equals a trigger id, starting at a target
 * module and widening the search outward. At each page or container level it searches that subtree
 * depth-first. If nothing matches there, it moves to the parent and tries again, so the nearest
 * enclosing scope wins. The match must also have the requested type, or an
 * InvalidOperationException naming both types is thrown. Reaching the root without a match also
 * throws.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Services.SmapContext;

namespace GardeLor.App.Core.Services
{
    public static class ModuleExtension
    {
        public static TBrickModule GetTriggerBrickModule<TBrickModule>(
            this IModule targetModule,
            string triggerId
        ) where TBrickModule : IBrickModuleWithDataField
        {
            if (targetModule == null) throw new ArgumentNullException(nameof(targetModule));
            if (triggerId == null) throw new ArgumentNullException(nameof(triggerId));

            var triggerField = targetModule.GetTriggerModule(triggerId);
            TBrickModule result;
            if (triggerField is TBrickModule brickModule)
                result = brickModule;
            else
                throw new InvalidOperationException(
                    $"type of trigger brick is {triggerField.GetType()}, " +
                    $"but expected to be {typeof(TBrickModule)}");

            return result;
        }

        private static IBrickModuleWithDataField GetTriggerModule(this IModule module, string triggerId)
        {
            // Modules that are neither pages nor containers are not searched; the loop only climbs
            // to their parent. Each level up searches its whole subtree again, including the part
            // already searched.
            while (true)
            {
                if (module == null) throw new InvalidOperationException("trigger brick with brickId=" + triggerId + " not found");

                switch (module)
                {
                    case IPageModule _:
                    case IContainerModule _:
                        {
                            var result = module.GetTriggerModuleDown(triggerId);
                            if (result != null) return result;
                            break;
                        }
                }

                module = module.Parent;
            }
        }

        private static IBrickModuleWithDataField GetTriggerModuleDown(this IModule module, string triggerId)
        {
            // A matching module is returned before its children are looked at, and a module that
            // is not a container ends this branch.
            if (module is IBrickModuleWithDataField result)
            {
                if (result.Brick.BrickId == triggerId) return result;
            }
            if (!(module is IContainerModule container)) return null;
            foreach (var containerChildModule in container.ChildModules)
            {
                var res = containerChildModule.GetTriggerModuleDown(triggerId);
                if (res != null) return res;
            }
            return null;
        }
    }
}
