/*
 * Creates a brick view model manager from a given sequence of brick modules.
 */
using GardeLor.App.Core.Model.BrickModules;
using System.Collections.Generic;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection
{
    public interface IBrickViewModelManagerFactory
    {
        IBrickViewModelManager Create(IEnumerable<IBrickModule> brickModules);
    }
}
