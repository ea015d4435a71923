using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.SmapContext
{
    /// <summary>
    /// One page of a loaded form: the root of its module tree, holding one section module per
    /// section of the page definition.
    /// </summary>
    [Service(typeof(IPageModule))]
    public class PageModule : IPageModule
    {
        private readonly List<ISectionBrickModule> sections;

        public PageModule(
            IPage page,
            TokenDescriptor smapToken,
            Guid? dataRecordId,
            IReadOnlyList<IDataField> dataFields,
            IBrickModuleFactory brickModuleFactory)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (smapToken == null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            if (brickModuleFactory == null)
            {
                throw new ArgumentNullException(nameof(brickModuleFactory));
            }

            PageId = page.BrickId;
            Label = page.Label;
            IsFormPage = page is FormPage;
            // The descriptor must exist before the sections are built, because every brick module
            // finds its token and record through its parents' descriptors.
            ModuleDescriptor = new PageModuleDescriptor(PageId, smapToken, dataRecordId);

            // Materialised once: the factory builds new modules on every enumeration. Each section
            // is added as soon as it is built, so the rules of later sections can find the bricks
            // of the earlier ones through this page.
            var sectionBricks = (page.Sections ?? new List<Section>()).Cast<AbstractBrick>().ToList();
            sections = new List<ISectionBrickModule>();
            foreach (var section in brickModuleFactory.CreateBrickModules(sectionBricks, this, dataFields))
            {
                sections.Add((ISectionBrickModule)section);
            }
        }

        public string PageId { get; }

        public string? Label { get; }

        public bool IsFormPage { get; }

        /// <summary>
        /// A page is the root of its module tree.
        /// </summary>
        public IModule Parent => null;

        public PageModuleDescriptor ModuleDescriptor { get; }

        IModuleDescriptor IModule.ModuleDescriptor => ModuleDescriptor;

        public IReadOnlyList<ISectionBrickModule> Sections => sections;

        public IReadOnlyList<IBrickModule> ChildModules => sections;

        public IEnumerable<IBrickModuleWithDataField> BrickModulesWithDataField =>
            ChildModules.GetChildModulesRecursive<IBrickModuleWithDataField>();

        public IEnumerable<IBrickModuleWithDataField> ActiveBrickModulesWithDataField =>
            ChildModules.GetActiveChildModulesRecursive<IBrickModuleWithDataField>();

        public delegate IPageModule Factory(
            IPage page,
            TokenDescriptor smapToken,
            Guid? dataRecordId,
            IReadOnlyList<IDataField> dataFields);
    }
}
