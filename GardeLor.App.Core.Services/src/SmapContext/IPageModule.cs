/*
 * Describes one page of a smap as a container with an id, an optional label, a form flag, its
 * sections, and its bricks that have data fields.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Services.BrickModules;
using System.Collections.Generic;

namespace GardeLor.App.Core.Services.SmapContext
{
    public interface IPageModule : IContainerModule
    {
        string PageId { get; }
        string? Label { get; }
        bool IsFormPage { get; }

        IReadOnlyList<ISectionBrickModule> Sections { get; }
        IEnumerable<IBrickModuleWithDataField> BrickModulesWithDataField { get; }
        /// <summary>
        /// Kept separate from the full list, so callers can ask for only the active bricks with
        /// data fields.
        /// </summary>
        IEnumerable<IBrickModuleWithDataField> ActiveBrickModulesWithDataField { get; }
    }
}
