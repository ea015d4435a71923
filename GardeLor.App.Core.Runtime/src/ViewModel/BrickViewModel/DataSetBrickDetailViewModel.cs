/*
 * Shows the detail view of a data-set brick. When the module finishes loading, the base class
 * calls LoadBrickModuleSecondary, which rebuilds DataSetEntries from the current complex object's
 * detail columns. Three commands act on the module: replacing the data set opens search, accepting
 * applies a selection, and resetting clears it. The module's select-mode flag decides which of
 * these actually run. Replace runs only outside select mode, and accept runs only inside it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Runtime.MvxPresentationHint;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(DataSetBrickDetailViewModel))]
    public class DataSetBrickDetailViewModel : AbstractDataSetBrickViewModel
    {
        public DataSetBrickDetailViewModel(IMvxNavigationService navigationService, ILogService logService,
            IUserDialogs userDialogs, ISmapModuleCache smapModuleCache) : base(navigationService, logService,
            userDialogs, smapModuleCache)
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

            DataSetEntries = new ObservableCollection<DataSetEntryDetailViewModel>();
        }

        public bool IsSelectMode => BrickModule?.IsSelectMode ?? false;

        public ObservableCollection<DataSetEntryDetailViewModel> DataSetEntries { get; }

        public string ReplaceDataSetText => AppResources.DataSetBrick_DetailView_Replace;

        public AsyncCommand NavigateToSearchCommand => navigateToSearchCommand ??=
            new AsyncCommand(NavigateToSearchPageAsync);

        public string AcceptDataSetText => AppResources.DataSetBrick_DetailView_Accept;

        public MvxCommand AcceptCommand => acceptCommand ??= new MvxCommand(Accept);

        public string ResetDataSetText => AppResources.DataSetBrick_DetailView_Remove;

        public MvxCommand ResetCommand => resetCommand ??= new MvxCommand(Reset);

        protected override void LoadBrickModuleSecondary()
        {
            // Fails with SmapDataReadException when there is no module or no current complex
            // object, before the existing entries are touched.
            var complexObject = BrickModule?.CurrentComplexObject
                                ?? throw new SmapDataReadException("Failed loading data Set");

            // Clearing first keeps repeated loads from duplicating entries. If Columns is missing
            // on the next line, the list is left empty when that exception is thrown.
            DataSetEntries.Clear();
            var columns = BrickModule.Brick.Columns ?? throw new InvalidOperationException();
            var details =
                DataSetEntryDetailViewModel.CreateEntries(complexObject.GetDetails(columns), columns);
            // Items are added one at a time, so the bound collection raises one change
            // notification per entry.
            foreach (var detail in details)
            {
                DataSetEntries.Add(detail);
            }
        }

        protected override string LoadingErrorDialogMessage => AppResources.Dialog_LoadDSABFailed_Text;

        /// <summary>
        /// This view always closes first. Only outside select mode does navigation then open the
        /// search page with the module's descriptor. In select mode the command just closes the
        /// view.
        /// </summary>
        private async Task NavigateToSearchPageAsync()
        {
            await NavigationService.Close(this);
            if (!IsSelectMode && BrickModule != null)
            {
                await NavigationService.Navigate<DataSetBrickSearchViewModel, BrickModuleDescriptor>(
                    BrickModule.ModuleDescriptor);
            }
        }

        /// <summary>
        /// Does nothing outside select mode. Otherwise it commits the selection in the module and
        /// then leaves closing to the presenter through a presentation hint.
        /// </summary>
        private void Accept()
        {
            if (!IsSelectMode || BrickModule == null)
            {
                return;
            }

            BrickModule.AcceptSelected();
            NavigationService.ChangePresentation(new CloseDataSelectDetailWithSearchPresentationHint());
        }

        /// <summary>
        /// Clears the module's data and closes the view. The Close task is not awaited, so this
        /// method returns before closing finishes.
        /// </summary>
        private void Reset()
        {
            if (BrickModule == null)
            {
                return;
            }

            BrickModule.Reset();
            NavigationService.Close(this);
        }

        /// <summary>
        /// Backing fields for the lazily created commands, each built on first access.
        /// </summary>
        private AsyncCommand navigateToSearchCommand;
        private MvxCommand acceptCommand;
        private MvxCommand resetCommand;
    }
}
