/*
 * Pairs one spacing level with a predicate that tests whether two given brick view models, passed
 * as first and second, form that combination.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    public interface IBrickCombination
    {
        BrickSpaceEnum BrickSpace { get; }
        bool IsMatch(IBrickViewModel first, IBrickViewModel second);
    }
}
