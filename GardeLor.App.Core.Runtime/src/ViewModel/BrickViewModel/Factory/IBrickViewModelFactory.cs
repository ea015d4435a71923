/*
 * Creates an identified brick view model for a given brick module.
 */
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.Factory
{
    public interface IBrickViewModelFactory
    {
        IIdentifiedBrickViewModel Create(IBrickModule module);
    }
}
