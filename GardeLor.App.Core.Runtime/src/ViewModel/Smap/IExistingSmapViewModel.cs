/*
 * Installed, disposable smap view model with task counts, version info, a preview connection and a
 * logo path. Update completion is tracked by a settable flag and a reset method, alongside
 * processing updates and an outdated-client message.
 */
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    public interface IExistingSmapViewModel : ISmapViewModel, IDisposable
    {
        bool IsUpdateCompleted { get; set; }

        int OpenTasksCount { get; }
        int LocalTasksCount { get; }

        VersionInfo Version { get; }

        IPreviewSmapSignalRConnection Preview { get; }
        string LogoPath { get; }

        void ResetUpdateCompleted();

        Task ProcessUpdateAsync();

        Task ShowOutdatedClientMessageIfNecessaryAsync();
    }
}
