/*
 * Installable smap view model that adds a security id and a command to open its details.
 */
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
    public interface IInstallableSmapViewModel
        : ISmapViewModel
    {
        string SecurityId { get; }

        AsyncCommand OpenSmapDetailsCommand { get; }
    }
}
