/*
 * MvvmCross view model that exposes its bricks as a read-only observable collection.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using System.Collections.ObjectModel;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    public interface IBrickContainingViewModel : IMvxViewModel
    {
        ReadOnlyObservableCollection<IBrickViewModel> Bricks { get; }
    }
}
