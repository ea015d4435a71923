/*
 * Gives every module its parent, which is null at the root, and a descriptor that is never null.
 */
using JetBrains.Annotations;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;

namespace GardeLor.App.Core.Model.BrickModules
{
    [PublicAPI]
    public interface IModule
    {
        [CanBeNull]
        IModule Parent { get; }

        [NotNull]
        IModuleDescriptor ModuleDescriptor { get; }
    }
}
