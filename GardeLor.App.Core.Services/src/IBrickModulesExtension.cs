/*
 * Walks trees of brick modules in pre-order, descending into container children and into every
 * iteration of repeat groups, and yields modules that pass a predicate, are active, or are of a
 * requested type. Collecting data fields takes a separate walk that enters only IContainerModule
 * children and writes each field's Meta.ActiveState as it goes. A null module sequence throws as
 * soon as the method is called. The module walk runs lazily, while GetDataFields builds a list at
 * once, so all state writes are done when it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Services.BrickModules.RepeaterGroup;

namespace GardeLor.App.Core.Services
{
    public static class IBrickModulesExtension
    {
        /// <summary>
        /// The predicate is applied at every level, so an inactive module hides its whole subtree,
        /// including any active descendants.
        /// </summary>
        public static IEnumerable<TReturn> GetActiveChildModulesRecursive<TReturn>(
            this IEnumerable<IBrickModule> modules
        ) where TReturn : IBrickModule => modules
                                          ?.GetChildModulesRecursive<TReturn>(m => m.IsActive)
                                          ?? throw new ArgumentNullException(nameof(modules));

        /// <summary>
        /// OfType filters after the recursion, so modules of other types are still descended
        /// through; a TReturn nested in a non-TReturn container is still returned.
        /// </summary>
        public static IEnumerable<TReturn> GetChildModulesRecursive<TReturn>(
            this IEnumerable<IBrickModule> modules,
            Func<IBrickModule, bool> predicate = null
        ) where TReturn : IBrickModule => modules?.GetChildModulesRecursive(predicate).OfType<TReturn>()
                                          ?? throw new ArgumentNullException(nameof(modules));

        public static IEnumerable<IBrickModule> GetChildModulesRecursive(
            this IEnumerable<IBrickModule> modules,
            Func<IBrickModule, bool> predicate = null
        )
        {
            // Checked outside the local iterator so a null argument throws on the call itself
            // rather than on first enumeration.
            if (modules == null) throw new ArgumentNullException(nameof(modules));
            return Iterate();

            IEnumerable<IBrickModule> Iterate()
            {
                // A null predicate lets every module through.
                predicate ??= _ => true;

                var filteredModules = modules.Where(predicate);

                foreach (var module in filteredModules)
                {
                    yield return module;
                    // The repeater check comes first, so its iterations' children are flattened in
                    // order even if it is also a container; any other non-container module has no
                    // children.
                    var children = module is RepeatGroupBrickModule repeater
                        ? repeater.Iterations.SelectMany(x => x.ChildModules)
                        : (module as IContainerModule)?.ChildModules ?? Array.Empty<IBrickModule>();

                    // Children are filtered with the same predicate, and recursion depth equals
                    // tree depth.
                    foreach (var childModule in children.GetChildModulesRecursive(predicate))
                    {
                        yield return childModule;
                    }
                }
            }
        }

        /// <summary>
        /// ToList runs the walk to the end now, so every ActiveState write has happened before the
        /// list is returned.
        /// </summary>
        public static List<IDataField> GetDataFields(this IEnumerable<IBrickModule> modules) =>
            GetDataFieldsRecursively(modules ?? throw new ArgumentNullException(nameof(modules))).ToList();

        private static IEnumerable<IDataField> GetDataFieldsRecursively(IEnumerable<IBrickModule> modules)
        {
            foreach (var brickModule in modules)
            {
                // A module that carries a data field is treated as a leaf, so its own children are
                // never searched here.
                if (brickModule is IBrickModuleWithDataField bmd)
                {
                    var field = SetActiveState(bmd);
                    if (field != null)
                        yield return field;
                    continue;
                }

                if (!(brickModule is IContainerModule containerModule)) continue;
                // Example: a field in an active container inside an inactive one is first set
                // Active, then overwritten to Inactive by the outer level.
                var dataFields = GetDataFieldsRecursively(containerModule.ChildModules);
                foreach (var dataField in dataFields)
                {
                    // An inactive container marks every field beneath it Inactive, overriding an
                    // Active state set at a lower level; this runs for each enclosing inactive
                    // ancestor.
                    if (!brickModule.IsActive)
                        dataField.Meta.ActiveState = FieldMetaData.ActivityEnum.Inactive;
                    yield return dataField;
                }
            }
        }


        /// <summary>
        /// Overwrites ActiveState from the module's own IsActive on each call and returns null when
        /// the module has no field, so that module yields nothing.
        /// </summary>
        private static IDataField SetActiveState(IBrickModuleWithDataField module)
        {
            var dataField = module.DataField;
            if (dataField == null) return null;
            dataField.Meta.ActiveState = module.IsActive
                ? FieldMetaData.ActivityEnum.Active
                : FieldMetaData.ActivityEnum.Inactive;
            return dataField;
        }
    }
}
