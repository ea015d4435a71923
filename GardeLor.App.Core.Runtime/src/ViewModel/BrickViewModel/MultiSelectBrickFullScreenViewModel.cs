/*
 * Full-screen selection page for a multi-select brick. Entries are built lazily from the loaded
 * module the first time Entries is read. A change on any entry writes the complete list of
 * selected labels back to the module. While a module is loaded, its change event refreshes all
 * bound properties, and that handler is removed when the view disappears. Reset asks for
 * confirmation first. It then clears every entry, and the entries' change handlers push the
 * now-empty selection to the module.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(MultiSelectBrickFullScreenViewModel))]
    public class MultiSelectBrickFullScreenViewModel : AbstractBrickDetailViewModel<MultiSelectboxBrickModule>
    {
        private AsyncCommand resetCommand;
        private List<MultiSelectBrickViewModel.Entry> entries;

        public MultiSelectBrickFullScreenViewModel(
            IMvxNavigationService navigationService,
            ILogService logService,
            IUserDialogs userDialogs,
            ISmapModuleCache smapModuleCache)
            : base(navigationService, logService, userDialogs, smapModuleCache)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (smapModuleCache == null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }

        /// <summary>
        /// Null until a brick module has been loaded.
        /// </summary>
        public string BrickHeader => BrickModule?.Brick.Label;

        public AsyncCommand ResetCommand => resetCommand ?? (resetCommand = new AsyncCommand(Reset));

        public List<MultiSelectBrickViewModel.Entry> Entries
        {
            get
            {
                // Entries stays null while no module exists. Until then each read returns a fresh
                // empty list, so bindings never receive null.
                if (entries is null)
                {
                    LoadEntries();
                }

                return entries ?? new List<MultiSelectBrickViewModel.Entry>();
            }
        }

        private void LoadEntries()
        {
            if (BrickModule == null)
            {
                return;
            }

            entries = MultiSelectBrickViewModel.Entry.CreateEntries(BrickModule, EntryOnPropertyChanged).ToList();
        }

        private void ResetEntriesSelection()
        {
            // Each setter that changes a value raises PropertyChanged, so the module receives one
            // update per entry that was selected.
            foreach (var entry in Entries)
            {
                entry.IsSelected = false;
            }
        }

        private void EntryOnPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The whole current selection is sent rather than only the change, so the module's
            // list always mirrors the entries in their order.
            var checkedItems = Entries.Where(entry => entry.IsSelected).Select(entry => entry.Label).ToList();
            BrickModule?.SetSelectedItems(checkedItems);
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            UnbindEvents();
        }

        public void UnbindEvents()
        {
            if (BrickModule != null)
            {
                // This undoes the subscription made in BrickModuleLoaded; without it the module
                // would keep refreshing a page that is no longer shown.
                BrickModule.BrickModuleChanged -= RaiseAllPropertiesChangedWithoutWait;
            }
        }

        protected override void BrickModuleLoaded()
        {
            base.BrickModuleLoaded();

            if (BrickModule != null)
            {
                BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
            }
        }

        private async Task Reset()
        {
            // Nothing is cleared if the user declines the confirmation.
            if (await userDialogs.ConfirmAsync(Messages.ConfirmSelectBrickReset))
            {
                ResetEntriesSelection();
            }
        }
    }
}
