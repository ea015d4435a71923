/*
 * Lets a brick list the assets it needs. The sequence is annotated as never null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace GardeLor.App.Core.Model.Definition
{
    [UsedImplicitly]
    [PublicAPI]
    public interface ICustomBrickAsset
    {
        [NotNull]
        IEnumerable<IAsset> GetAssets();
    }
}
