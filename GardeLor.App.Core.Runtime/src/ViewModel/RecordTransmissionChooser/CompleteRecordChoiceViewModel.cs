/*
 * Sends the current record's data through the data controller, raises Completed and then pops the
 * navigation stack back to the start view model. HasError is computed once at construction from
 * whether all active bricks of the module are valid. The command's can-execute predicate reads
 * HasError, so an invalid module keeps sending disabled for the whole life of this instance. A
 * SmapDataAlreadySentException during sending is logged and swallowed, which skips both Completed
 * and the navigation.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public class CompleteRecordChoiceViewModel : MvxNotifyPropertyChanged, IActionViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly ILogService logService;
        private readonly ISmapDataController dataController;

        public CompleteRecordChoiceViewModel(
            ISmapModule smapModule,
            ISmapDataController smapDataController,
            IMvxNavigationService navigationService,
            ILogService logService)
        {
            if (smapModule is null)
            {
                throw new ArgumentNullException(nameof(smapModule));
            }

            if (smapDataController is null)
            {
                throw new ArgumentNullException(nameof(smapDataController));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            ErrorText = AppResources.CompleteRecordChoice_Error;
            IsVisible = true;

            this.dataController = smapDataController;
            // HasError has no setter and raises no change notification, so later changes to brick
            // validity are not reflected here.
            this.HasError = !smapModule.AreAllActiveBricksValid;
            this.navigationService = navigationService;
            this.logService = logService;

            Command = new AdvancedAsyncCommand(
                AppResources.CompleteRecordChoice_Command_Title,
                ExecuteAsync,
                () => !this.HasError);
        }

        public AdvancedAsyncCommand Command { get; }

        public string ErrorText { get; }

        public bool HasError { get; }

        public bool IsVisible { get; }

        public event EventHandler? Completed;

        private async Task ExecuteAsync()
        {
            try
            {
                await this.dataController.SendAsync().ConfigureAwait(true);
                // Completed is raised before the pop, so subscribers are notified while this view
                // model is still on the stack.
                OnCompleted();
                await CloseAsync().ConfigureAwait(true);
            }
            catch (SmapDataAlreadySentException ex)
            {
                // Only this exception type is caught; any other failure from SendAsync propagates
                // to the command.
                logService.Error(ex);
            }
        }

        private Task CloseAsync()
        {
            // The pop hint names SmapStartViewModel as the view model to return to.
            return this.navigationService.ChangePresentation(
                new MvxPopPresentationHint(typeof(SmapStartViewModel))
            );
        }

        protected virtual void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
