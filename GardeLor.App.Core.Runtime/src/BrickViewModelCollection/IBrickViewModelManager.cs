/*
 * Holds brick view models in a ReadOnlyObservableCollection, so consumers get change notifications
 * but cannot add or remove items through it.
 */
using System.Collections.ObjectModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection
{
    public interface IBrickViewModelManager
    {
        ReadOnlyObservableCollection<IBrickViewModel> BrickViewModels { get; }
    }
}
