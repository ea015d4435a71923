/*
 * Contract for executing installation URIs, with a bool-returning try variant and an observable
 * installation-in-progress flag.
 */
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services
{
    public interface IPlatformLinkHandler
    {
        bool IsInstallationInProgress { get; set; }

        event Action IsInstallationInProgressChanged;

        Task<bool> TryExecuteUriAsync(Uri installUri);

        Task ExecuteUriAsync(Uri installUri);
    }
}
