/*
 * Drives the full-screen selection page for a select-box brick module. After the base class
 * reports the module as loaded, it subscribes to module changes so every bound property is
 * refreshed, and it builds an entry list from the module's values and current value. Picking an
 * entry flows from the list's SelectedValue into Value, which writes it to the module. Reset
 * clears the value after the user confirms. When the view disappears, the module-change
 * subscription is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(SelectBrickFullScreenViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SelectBrickFullScreenViewModel: AbstractBrickDetailViewModel<SelectboxBrickModule>
    {
        #region Private Fields

        /// <summary>
        /// Created on the first read of ResetCommand and reused afterwards.
        /// </summary>
        private AsyncCommand resetCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor has already received these arguments when the null checks below
        /// run.
        /// </summary>
        public SelectBrickFullScreenViewModel(IMvxNavigationService navigationService,
            ILogService                                             logService,
            IUserDialogs                                            userDialogs,
            ISmapModuleCache                                        smapModuleCache)
            : base(navigationService, logService, userDialogs, smapModuleCache)
        {
            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (userDialogs is null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (smapModuleCache is null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Falls back to an empty string until a module is loaded.
        /// </summary>
        public string BrickHeader =>
            BrickModule?.Brick.Label ?? string.Empty;

        public AsyncCommand ResetCommand
        {
            get
            {
                return resetCommand ??= new AsyncCommand(Reset);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stays null until BrickModuleLoaded calls GenerateEntries, so Entries is empty before
        /// loading.
        /// </summary>
        private SelectBrickViewModel.EntryList EntryList { get; set; }

        /// <summary>
        /// Before the list exists, each read returns a new empty list, so changes made to it are
        /// not kept.
        /// </summary>
        public List<SelectBrickViewModel.Entry> Entries =>
            EntryList?.Entries ?? new List<SelectBrickViewModel.Entry>();

        /// <summary>
        /// Rebuilds the entry list from the module, after detaching from any previous list.
        /// </summary>
        private void GenerateEntries()
        {
            // Unbind
            if (EntryList != null)
            {
                // Without this, a replaced list could still push its selection into Value. If the
                // module is null, the old list stays but is no longer listened to.
                EntryList.PropertyChanged -= EntryListPropertyChanged;
            }

            if (BrickModule is null)
            {
                return;
            }

            // The entry whose label equals the current Value starts out selected.
            EntryList = new SelectBrickViewModel.EntryList(BrickModule.Values, Value);

            // Bind
            EntryList.PropertyChanged += EntryListPropertyChanged;
        }

        private void EntryListPropertyChanged(object o, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(SelectBrickViewModel.EntryList.SelectedValue):
                    // A deselected list reports null, which reaches the clear branch of the Value
                    // setter.
                    Value = EntryList?.SelectedValue;
                    break;
            }
        }

        public virtual string? Value
        {
            get
            {
                return BrickModule?.Value;
            }
            set
            {
                // Writes are ignored while no module is loaded.
                if (BrickModule is null)
                {
                    return;
                }

                // This equality guard stops the list-to-Value round trip from repeating once the
                // value already matches.
                if (Value == value)
                {
                    return;
                }

                // Null, empty or whitespace such as "  " counts as clearing: all entries are
                // deselected and the module value is removed.
                if (string.IsNullOrWhiteSpace(value))
                {
                    EntryList?.ResetAll();
                    BrickModule.ClearValue();

                    return;
                }

                // value cannot be null here because the whitespace check above failed.
                BrickModule.Value = value!;
            }
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Runs after the base handling, so the view is already treated as gone when the events
            // are detached.
            UnbindEvents();
        }

        /// <summary>
        /// Unbind events that were attached to module or data field, that is not child property that is bind through XAML
        /// </summary>
        public void UnbindEvents()
        {
            if (BrickModule != null)
            {
                // Removes the handler added in BrickModuleLoaded; the entry list's own handler is
                // left attached.
                BrickModule.BrickModuleChanged -= RaiseAllPropertiesChangedWithoutWait;
            }
        }

        #endregion

        /// <summary>
        /// Order matters: the base load runs first, then the change subscription, then the entries
        /// are built from the loaded module.
        /// </summary>
        protected override void BrickModuleLoaded()
        {
            base.BrickModuleLoaded();

            if (BrickModule != null)
            {
                BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
            }

            GenerateEntries();
        }

        #region Private Methods

        private async Task Reset()
        {
            // If the user declines, the value is left unchanged.
            if (!await userDialogs.ConfirmAsync(Messages.ConfirmSelectBrickReset))
            {
                return;
            }

            // Null goes through the clear branch of the Value setter.
            Value = null;
        }

        #endregion

    }
}
