/*
 * Builds the runtime tree of page modules for one smap package and, when a record is supplied, the
 * data controller that saves it. The constructor turns each page definition into a page module
 * through pageFactory, passing the record's data or null. It then creates the controller with
 * itself as the module and attaches the change handlers. GetBrickModule walks a descriptor
 * hierarchy through pages, bricks and repeat-group iterations to reach one module. Dispose
 * releases the controller first and then the disposable child modules of every section.
 */
#pragma warning disable 649
#pragma warning disable 169

using System;
using System.Collections.Generic;
using System.Linq;
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.SmapContext
{
    [Service(typeof(ISmapModule))]
    public class SmapModule : MvvmCross.ViewModels.MvxNotifyPropertyChanged, ISmapModule
    {
        public SmapModule(
            JalrefenPackage smapPackage,
            DataRecord record,
            Guid? recordId,
            SmapDataController.Factory smapDataFactory,
            PageModule.Factory pageFactory)
        {
            if (smapPackage == null)
            {
                throw new ArgumentNullException(nameof(smapPackage));
            }

            if (smapDataFactory == null)
            {
                throw new ArgumentNullException(nameof(smapDataFactory));
            }

            if (pageFactory == null)
            {
                throw new ArgumentNullException(nameof(pageFactory));
            }

            // smapPackage is already known to be non-null here; this rejects a package without a
            // token or without a page list.
            if (smapPackage?.Token == null || smapPackage.Definition?.Pages == null)
            {
                throw new InvalidOperationException();
            }

            Token = smapPackage.Token;
            // Materialised once with ToList, so every later query walks the same page instances.
            SmapPages = smapPackage.Definition.Pages
                .Select(page => pageFactory(page,
                    smapPackage.Token,
                    recordId,
                    record?.Data))
                .ToList();

            // Data stays null unless both id and record are given; Dispose and SmapModuleCache
            // read it with null-conditional access.
            if (recordId != null && record != null)
            {
                Data = smapDataFactory(this, record, recordId.Value);
                // SmapPages is already assigned, which this call needs because the controller
                // enumerates BrickModulesWithDataField through this instance.
                Data.AttachDataFieldChangedEvent();
            }
        }
        #region ISmapModule

        private IEnumerable<IBrickModuleWithDataField> ActiveBrickModulesWithDataField =>
            SmapPages.SelectMany(p => p.ActiveBrickModulesWithDataField);

        public IEnumerable<IBrickModuleWithDataField> BrickModulesWithDataField =>
            SmapPages.SelectMany(p => p.BrickModulesWithDataField);

        public ISmapDataController Data { get; }

        public IList<IPageModule> SmapPages { get; }

        public GardeLor.App.Core.Model.SmapToken.TokenDescriptor Token { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion ISmapModule


        /// <summary>
        /// True when no brick is active, since All over an empty sequence returns true.
        /// </summary>
        public bool AreAllActiveBricksValid => ActiveBrickModulesWithDataField.All(bm => bm.IsValid);

        public TBrickModule GetBrickModule<TBrickModule>(BrickModuleDescriptor brickModuleDescriptor)
            where TBrickModule : class, IBrickModule
        {
            if (brickModuleDescriptor == null)
            {
                throw new ArgumentNullException(nameof(brickModuleDescriptor));
            }

            // currentModule holds the last match and currentModules the candidates for the next
            // level. Once a step finds nothing, currentModules becomes null and every later step
            // yields null through the ?. chain.
            IModule currentModule = null;
            var currentModules = SmapPages.AsEnumerable<IModule>();
            foreach (var moduleDescriptor in brickModuleDescriptor.Hierarchy())
            {
                switch (moduleDescriptor)
                {
                    case PageModuleDescriptor pmd:
                        // SingleOrDefault throws InvalidOperationException if two pages share the
                        // same PageId.
                        currentModule = currentModules?.OfType<IPageModule>()
                            .SingleOrDefault(p => p.PageId == pmd.PageId);
                        currentModules = (currentModule as IPageModule)?.Sections;
                        break;

                    case BrickModuleDescriptor bmd:
                        currentModule = currentModules?.OfType<IBrickModule>()
                            .SingleOrDefault(m => m.Brick.BrickId == bmd.BrickId);
                        // A brick that is not a container leaves no children, so any deeper
                        // descriptor cannot match.
                        currentModules = (currentModule as IContainerModule)?.ChildModules;
                        break;

                    case IterationModuleDescriptor imd:
                        // Only a repeat group reacts to an iteration descriptor; for any other
                        // current module both variables stay unchanged.
                        switch (currentModule)
                        {
                            case Services.BrickModules.RepeaterGroup.RepeatGroupBrickModule repeaterBlockModule:
                                // ElementAt throws ArgumentOutOfRangeException for an index past
                                // the end; for example, index 2 with two iterations.
                                currentModule = repeaterBlockModule.Iterations.ElementAt(imd.IterationIndex);
                                currentModules =
                                    (currentModule as Services.BrickModules.RepeaterGroup.IRepeatGroupIterationModule)
                                    ?.Modules;
                                break;
                        }

                        break;
                }
            }

            // Both a null result and a module of another type end in SmapReadException, which
            // carries no inner exception.
            if (currentModule is TBrickModule localBrickModule)
            {
                return localBrickModule;
            }

            throw new GardeLor.App.Core.Shared.Exception.SmapReadException(
                "BrickModule konnte nicht geladen werden.", null);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // The controller goes first, so its handlers leave the brick modules before those
            // modules are disposed.
            Data?.Dispose();

            // Only the direct child modules of sections are disposed here; the page and section
            // modules are not.
            foreach (var disposable in SmapPages.SelectMany(page => page.Sections)
                .SelectMany(section => section.ChildModules)
                .OfType<IDisposable>())
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// The result is wrapped in Owned, so disposing the wrapper ends the module's container
        /// lifetime; SmapModuleCache holds such a wrapper.
        /// </summary>
        public delegate Owned<ISmapModule> Factory(
            JalrefenPackage smapPackage,
            DataRecord record = default(DataRecord),
            Guid? recordId = null);
    }
}
