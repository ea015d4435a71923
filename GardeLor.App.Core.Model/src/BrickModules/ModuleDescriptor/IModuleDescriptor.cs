/*
 * When reading JSON, JsonSubtypes picks the descriptor type by which property is present: BrickId,
 * PageId or IterationIndex. Descriptors chain upward through Parent.
 */
using JetBrains.Annotations;
using JsonSubTypes;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.BrickModules.ModuleDescriptor
{
    [UsedImplicitly]
    [PublicAPI]
    [JsonConverter(typeof(JsonSubtypes))]
    [JsonSubtypes.KnownSubTypeWithProperty(typeof(BrickModuleDescriptor), "BrickId")]
    [JsonSubtypes.KnownSubTypeWithProperty(typeof(PageModuleDescriptor), "PageId")]
    [JsonSubtypes.KnownSubTypeWithProperty(typeof(IterationModuleDescriptor), "IterationIndex")]
    public interface IModuleDescriptor
    {
        IModuleDescriptor Parent { get; }
    }
}
