/*
 * Computes spacing over a sequence of brick visibility contexts and returns nothing to the caller.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    public interface IBrickSpaceCalculator
    {
        void Calculate(IEnumerable<IBrickViewModelVisibilityContext> brickVisibilityContexts);
    }
}
