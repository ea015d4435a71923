/*
 * Supplies installable smap view models for the user's list and the demo list, looks one up or
 * installs one by token id, and raises UserSmapsChanged for the user's list.
 */
using GardeLor.App.Core.Runtime.ViewModel.Installation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.Services
{
    public interface IAvailableSmapsService
    {
        event EventHandler UserSmapsChanged;

        bool AreUserSmapsLoaded { get; }
        bool IsRegistered { get; }

        bool AreDemoSmapsLoaded { get; }

        Task<IReadOnlyList<IInstallableSmapViewModel>> GetInstallableUserSmapsAsync();

        Task<IReadOnlyList<IInstallableSmapViewModel>> GetInstallableDemoSmapsAsync();

        Task<IInstallableSmapViewModel> GetInstallableSmapAsync(Guid tokenId);

        /// <summary>
        /// Invalidation is split by list, so the user and demo lists can each be cleared on their
        /// own.
        /// </summary>
        void InvalidateUserSmapCache();

        void InvalidateDemoSmapCache();

        Task InstallSmapAsync(Guid tokenId);        
    }
}
