/*
 * Saves the module's current data, raises Completed and then navigates to the task submission view
 * with the token id and the record id. The caller decides both HasError and IsVisible through the
 * constructor. The command is built lazily on first access, and later accesses return the same
 * instance. It is disabled while HasError is true.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.SmapContext;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public class ForwardRecordChoiceViewModel : MvxNotifyPropertyChanged, IActionViewModel
    {
        private readonly ISmapModule smapModule;
        private readonly IMvxNavigationService navigationService;
        private AdvancedAsyncCommand? command;

        public ForwardRecordChoiceViewModel(
            ISmapModule smapModule,
            IMvxNavigationService navigationService,
            bool hasFaultyValues,
            bool hasForwardingTaskPermission)
        {
            if (smapModule is null)
            {
                throw new ArgumentNullException(nameof(smapModule));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            ErrorText = AppResources.ForwardRecordChoice_Error;
            this.smapModule = smapModule;
            this.navigationService = navigationService;
            HasError = hasFaultyValues;
            // Only the view reads IsVisible; ExecuteAsync does not check the forwarding permission
            // itself.
            IsVisible = hasForwardingTaskPermission;
        }

        public event EventHandler? Completed;

        [DependsOn(nameof(HasError))]
        public AdvancedAsyncCommand Command => this.command ??=
            new AdvancedAsyncCommand(
                AppResources.ForwardRecordChoice_Command_Title, ExecuteAsync,
                () => !HasError);

        public string ErrorText { get; }

        public bool HasError { get; }

        public bool IsVisible { get; }

        private TokenDescriptor SmapToken => smapModule.Token;

        private async Task ExecuteAsync()
        {
            var smapDataController = smapModule.Data;
            // If the module has no data controller, nothing is saved, Completed is not raised and
            // no navigation happens.
            if (smapDataController is null)
            {
                return;
            }

            // The save is awaited before the record id is handed on, so the submission view
            // receives the id of a record that has already been saved.
            await smapDataController.SaveAsync().ConfigureAwait(true);

            // Completed fires after a successful save but before the navigation is awaited, so
            // handlers run even if the navigation later fails.
            OnComplete();

            var taskSubmissionNavParam = new TaskSubmissionViewModel
                .NavigationObject(
                    SmapToken.TokenId,
                    smapDataController.DataRecordId
                );

            // ConfigureAwait(false) is harmless here because nothing runs after this await.
            await this.navigationService
                .Navigate<TaskSubmissionViewModel, TaskSubmissionViewModel.NavigationObject>(
                    taskSubmissionNavParam).ConfigureAwait(false);
        }

        protected virtual void OnComplete()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
