/*
 * Describes one iteration of a repeat group: a container with its own index, label, validity,
 * descriptor and child modules.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using System.Collections.Generic;
using GardeLor.App.Core.Model.Data;

namespace GardeLor.App.Core.Services.BrickModules.RepeaterGroup
{
    public interface IRepeatGroupIterationModule : IContainerModule
    {
        int Index { get; }
        string? Label { get; }
        bool IsValid { get; }
        bool NotVirgin { get; set; }
        List<IBrickModule> Modules { get; }

        /// <summary>
        /// The data fields default to null, so sub-modules can be loaded with or without existing
        /// field data.
        /// </summary>
        void LoadSubModules(IReadOnlyList<IDataField>? dataFields = null);
        IterationModuleDescriptor ModuleDescriptor { get; }
    }
}
