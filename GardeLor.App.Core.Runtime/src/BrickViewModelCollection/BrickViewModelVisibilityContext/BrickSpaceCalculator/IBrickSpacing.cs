/*
 * Supplies the brick combinations that brick pairs can be tested against, each naming a spacing
 * level.
 */
using System.Collections.Generic;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    public interface IBrickSpacing
    {
        IEnumerable<IBrickCombination> BrickCombinations { get; }
    }
}
