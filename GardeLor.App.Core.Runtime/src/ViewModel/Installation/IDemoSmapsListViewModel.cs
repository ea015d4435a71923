/*
 * Demo smap list state: an observable collection of installable smaps, flags for initialization
 * and availability, and async update and clear operations. InitializedButNoSmapsAvailable marks a
 * list that has loaded empty, as opposed to one that has not loaded yet.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.Command;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
    public interface IDemoSmapsListViewModel : IMvxNotifyPropertyChanged
    {
        bool IsInitialized { get; }

        MvxObservableCollection<IInstallableSmapViewModel> InstallableSmaps { get; }

        bool AreSmapsAvailable { get; }
        bool InitializedButNoSmapsAvailable { get; }

        Task UpdateAsync();
        Task ClearAsync();
    }
}
