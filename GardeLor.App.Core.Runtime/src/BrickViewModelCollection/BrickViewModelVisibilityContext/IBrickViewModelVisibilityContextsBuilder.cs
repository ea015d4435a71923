/*
 * Builds brick visibility contexts from a sequence of brick modules, returned as an enumerable.
 */
using GardeLor.App.Core.Model.BrickModules;
using System.Collections.Generic;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext
{
    public interface IBrickViewModelVisibilityContextsBuilder
    {
        IEnumerable<IBrickViewModelVisibilityContext> Build(IEnumerable<IBrickModule> brickModules);
    }
}
