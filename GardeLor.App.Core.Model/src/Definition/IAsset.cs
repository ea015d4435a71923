/*
 * Identifies an asset by its file name, which is never null.
 */
using JetBrains.Annotations;

namespace GardeLor.App.Core.Model.Definition
{
    [UsedImplicitly]
    [PublicAPI]
    public interface IAsset
    {
        [NotNull]
        string FileName { get; }
    }
}
