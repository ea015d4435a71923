/*
 * User smap list state: registration and initialization flags, installable smaps, commands to
 * install all smaps and to open account management, and async update and clear operations.
 * IsRegisteredButNoSmapsAvailable marks a registered user whose list is empty.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.Command;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
    public interface IUserSmapsListViewModel
    {
        bool IsInitialized { get; }

        bool IsRegistered { get; }
        bool IsRegisteredButNoSmapsAvailable { get; }

        AsyncCommand InstallAllSmapsCommand { get; }
        AsyncCommand NavigateToAccountManagementCommand { get; }

        MvxObservableCollection<IInstallableSmapViewModel> InstallableSmaps { get; }

        bool AreSmapsAvailable { get; }

        Task UpdateAsync();
        Task ClearAsync();
    }
}
