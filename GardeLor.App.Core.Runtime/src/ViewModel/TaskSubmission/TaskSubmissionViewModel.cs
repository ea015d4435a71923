/*
 * View model for the screen that hands a record entry on as a task. Prepare stores the token and
 * record ids, and Initialize then runs the initializer, whose callback sets RecordEntry and fills
 * the title. On an error, Initialize waits until the view has appeared, shows an alert and closes.
 * A loading dialog built in the constructor is shown or disposed once the view has appeared,
 * depending on IsInitialize. Cancelling it sets a flag so that Initialize skips its error
 * handling. Changes to the title and recipient re-raise CanSubmit, which gates SubmitCommand.
 * Submitting asks for confirmation, calls ITaskSubmitService, then closes the screen and pops back
 * to the start view.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using static GardeLor.App.Core.Runtime.ViewModel.TaskSubmission.TaskSubmissionInitializer;
using IUserDialogs= Acr.UserDialogs.IUserDialogs;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission {
    
    [Service(typeof(TaskSubmissionViewModel))]
    public class TaskSubmissionViewModel : BaseViewModel<TaskSubmissionViewModel.NavigationObject> {
        private readonly IUserDialogs userDialogs;
        private readonly ITaskSubmitService taskSubmitService;
        private readonly ITaskSubmissionInitializer taskSubmissionInitializer;
        private readonly ILogService logService;

        /// <summary>
        /// Set by Prepare, which has to run before Initialize; otherwise the initializer receives
        /// empty Guids.
        /// </summary>
        private Guid tokenId;
        private Guid dataRecordId;
        private ILocalRecordEntry? recordEntry;
        /// <summary>
        /// Completed in ViewAppeared, so Initialize can hold back error alerts until the page is
        /// visible.
        /// </summary>
        private readonly TaskCompletionSource<bool> ViewAppearedTcs = new();
        
        private AsyncCommand? submitCommand;
        private AsyncCommand? closeCommand;
        
        /// <summary>
        /// The subscriptions are kept in fields because a weak subscription stops firing once
        /// nothing references it.
        /// </summary>
        private MvxNamedNotifyPropertyChangedEventSubscription<string>? taskTitleValueSubscription;
        private MvxNamedNotifyPropertyChangedEventSubscription<string>? taskRecipientValueSubscription;

        private readonly IProgressDialog initializeLoadingDialog;
        private bool isInitialize;
        /// <summary>
        /// Set by the cancel callback and read by Initialize after the initializer returns.
        /// </summary>
        private bool isInitializeLoadingDialogCanceled; 
        
        public TaskSubmissionViewModel(
            IMvxNavigationService navigationService, 
            IUserDialogs userDialogs, 
            ITaskSubmitService taskSubmitService, 
            ITaskSubmissionInitializer taskSubmissionInitializer,
            ILogService logService
        ) : base(navigationService) {
            this.userDialogs = userDialogs;
            this.taskSubmitService = taskSubmitService;
            this.taskSubmissionInitializer = taskSubmissionInitializer;
            this.logService = logService;
            
            this.TaskTitle = new TaskTitleViewModel();
            // A change to the title value re-evaluates CanSubmit, which also refreshes the submit
            // button's enabled state.
            this.taskTitleValueSubscription = this.TaskTitle.WeakSubscribe(() => this.TaskTitle.Value, (_, _) => {
                this.RaisePropertyChanged(() => this.CanSubmit);
            });

            // The recipient view model gets GetTaskRecipientAsync, so choosing a recipient opens
            // the picker screen.
            this.TaskRecipient = new TaskRecipientViewModel(this.GetTaskRecipientAsync);
            this.taskRecipientValueSubscription = this.TaskRecipient.WeakSubscribe(() => this.TaskRecipient.Value, (_, _) => {
                this.RaisePropertyChanged(() => this.CanSubmit);
            });
            
            // The dialog is only created here; Show and Dispose happen in
            // UpdateInitializeLoadingDialog.
            this.initializeLoadingDialog = this.userDialogs.Loading(
                AppResources.TaskSubmission_InitializeLoadingDialog_Title,
                this.InitializeLoadingDialogOnCancel,
                AppResources.TaskSubmission_InitializeLoadingDialog_Cancel
            );
        }

        [DependsOn(nameof(CanSubmit))]
        public AsyncCommand SubmitCommand {
            get {
                // Built lazily; CanSubmit serves as the can-execute check.
                return this.submitCommand ?? (this.submitCommand =
                    new AsyncCommand(this.SubmitAsync, () => this.CanSubmit));
            }
        }

        public AsyncCommand CloseCommand {
            get {
                return this.closeCommand ?? (this.closeCommand =
                    new AsyncCommand(this.CloseAsync));
            }
        }

        public string CloseCommandText => AppResources.TaskSubmission_CloseCommandText;

        private ILocalRecordEntry? RecordEntry {
            get => this.recordEntry;
            [param: DisallowNull]
            set {
                // Runs only when the entry actually changes. It copies the entry's title and makes
                // it read-only for entries that are already tasks.
                if (this.SetProperty(ref this.recordEntry, value)) {
                    this.TaskTitle.Value = value.Title;
                    this.TaskTitle.IsReadOnly = value.IsTask;
                }
            }
        }

        public TaskTitleViewModel TaskTitle { get; }
        public ITaskRecipientViewModel TaskRecipient { get; }
        
        /// <summary>
        /// A Record shows the creation hint and a Task the forwarding hint. A null entry or any
        /// other type gives an empty string.
        /// </summary>
        [DependsOn(nameof(RecordEntry))]
        public string HelpText =>
            this.RecordEntry?.RecordType switch {
                RecordTypeEnum.Record => AppResources.TaskSubmission_HintText_TaskCreation,
                RecordTypeEnum.Task => AppResources.TaskSubmission_HintText_TaskForwarding,
                _ => string.Empty,
            };
        
        [DependsOn(nameof(HelpText))]
        public ToggleTextViewModel ToggleText => new(this.HelpText, 2);

        public string PageTitle => AppResources.TaskSubmission_PageHeader_Title;

        public string SubmitButtonText => AppResources.TaskSubmission_SubmitBtn_Title;

        public bool IsInitialize {
            get => this.isInitialize;
            set {
                this.SetProperty(ref this.isInitialize, value);
            }
        }

        /// <summary>
        /// The sequence is base init, then the initializer, then marking the screen as initialized.
        /// If the dialog was not cancelled and an error came back, the alert is shown and the view
        /// closed.
        /// </summary>
        public override async Task Initialize() {
            await base.Initialize().ConfigureAwait(false);
            
            var initializeResult = await this.taskSubmissionInitializer
                .InitAsync(this.tokenId, this.dataRecordId, re => this.RecordEntry = re)
                .ConfigureAwait(false);

            // Set regardless of success, so the loading dialog is dismissed even when an error
            // alert follows.
            this.IsInitialize = true;
            
            // If the user cancelled the loading dialog, the screen is already closing, so no alert
            // is shown.
            if (this.isInitializeLoadingDialogCanceled) {
                return;
            }

            if (initializeResult.Error != null) {
                // The alert waits for the view to appear, so it is not raised before the page
                // exists.
                await this.ViewAppearedTcs.Task.ConfigureAwait(false);

                var config = GenerateInitializeErrorAlert(initializeResult.Error.Value);
                await this.userDialogs.AlertAsync(config).ConfigureAwait(false);
                
                this.CloseView();
            }
        }
        
        public override void ViewAppeared() {
            base.ViewAppeared();
            
            // TrySetResult ignores repeated calls, so appearing more than once is harmless.
            this.ViewAppearedTcs.TrySetResult(true);
            this.UpdateInitializeLoadingDialog();
        }

        public override void Prepare(NavigationObject parameter) {
            // Uses NavigationObject.Deconstruct to unpack the token id and the record id.
            var (parameterTokenId, parameterRecordId) = parameter;

            this.tokenId = parameterTokenId;
            this.dataRecordId = parameterRecordId;
        }

        [DependsOn(nameof(TaskTitle))]
        [DependsOn(nameof(TaskRecipient))]
        public bool CanSubmit => !this.TaskTitle.HasValidationErrors && this.TaskRecipient.HasSelection;

        private async Task SubmitAsync() {
            var entry = EnsureNotNull.For(() => this.RecordEntry);

            // A title is sent only for plain records; for entries that are already tasks,
            // recordTitle stays null.
            String? recordTitle = null;
            if (!entry.IsTask) {
                recordTitle = this.TaskTitle.Value;
                // A blank title ends the submit silently, with no message.
                if (recordTitle.IsNullOrWhiteSpace()) {
                    return;
                }
            }
            
            // With no recipient chosen, the submit ends silently.
            var recipient = this.TaskRecipient.Recipient;
            if (recipient == null) {
                return;
            }

            // The confirmation message is formatted with the recipient's email.
            var confirmed = await this.userDialogs
                .ConfirmAsync(new ConfirmConfig {
                    Title = AppResources.TaskSubmission_ConfirmSubmit_Title,
                    Message = AppResources.TaskSubmission_ConfirmSubmit_Message.FormatWith(recipient.Email),
                    OkText = AppResources.TaskSubmission_ConfirmSubmit_Ok,
                    CancelText = AppResources.TaskSubmission_ConfirmSubmit_Cancel,
                })
                .ConfigureAwait(false);
            // Declining the confirmation leaves the screen open with nothing submitted.
            if (!confirmed) {
                return;
            }

            // On failure the error is logged, an alert is shown and only this screen closes.
            try {
                await this.taskSubmitService.SubmitAsync(entry, recipient, recordTitle).ConfigureAwait(false);
            }
            catch (Exception ex) {
                this.logService.Error("Etwas ist beim Versuch den Datensatz zur Weitergabe zu markieren schiefgegangen", ex);
                await this.userDialogs.AlertAsync(new AlertConfig {
                    Title = AppResources.TaskSubmission_SubmitFailed_Title,
                    Message = AppResources.TaskSubmission_SubmitFailed_Message,
                    OkText = AppResources.TaskSubmission_SubmitFailed_Ok,
                }).ConfigureAwait(false);

                await this.NavigationService.Close(this).ConfigureAwait(false);
                return;
            }
            
            // On success this screen closes and the navigation stack is popped back to
            // SmapStartViewModel.
            await this.NavigationService.Close(this).ConfigureAwait(false);
            await this.NavigationService.ChangePresentation(
                    new MvxPopPresentationHint(typeof(SmapStartViewModel))
                )
                .ConfigureAwait(false);
        }

        private Task CloseAsync() {
            return this.NavigationService.Close(this);
        }

        private Task<TaskRecipient> GetTaskRecipientAsync() {
            return this.NavigationService.Navigate<TaskSelectRecipientViewModel, Guid, TaskRecipient>(this.tokenId);
        }

        /// <summary>
        /// The flag is set before closing so that Initialize, when it finishes, skips its error
        /// alert.
        /// </summary>
        private void InitializeLoadingDialogOnCancel() {
            this.isInitializeLoadingDialogCanceled = true;
            this.CloseAsync();
        }

        /// <summary>
        /// NoPermission, FaultyValue and NoRecipient each get their own alert; Default and any
        /// other value fall through to the unknown-error alert.
        /// </summary>
        private static AlertConfig GenerateInitializeErrorAlert(InitializeErrorEnum error) {
            return error switch {
                InitializeErrorEnum.FaultyValue => new AlertConfig {
                    Title = AppResources.TaskSubmission_DataRecordContainsFaultyValues_Title,
                    Message = AppResources.TaskSubmission_DataRecordContainsFaultyValues_Message,
                    OkText = AppResources.TaskSubmission_DataRecordContainsFaultyValues_Ok,
                },
                InitializeErrorEnum.NoPermission => new AlertConfig {
                    Title = AppResources.TaskSubmission_NoPermission_Title,
                    Message = AppResources.TaskSubmission_NoPermission_Message,
                    OkText = AppResources.TaskSubmission_NoPermission_Ok,
                },
                InitializeErrorEnum.NoRecipient => new AlertConfig {
                    Title = AppResources.TaskSubmission_NoRecipients_Title,
                    Message = AppResources.TaskSubmission_NoRecipients_Message,
                    OkText = AppResources.TaskSubmission_NoRecipients_Ok,
                },
                _ => new AlertConfig {
                    Title = AppResources.TaskSubmission_UnknownInitilizeError_Title,
                    Message = AppResources.TaskSubmission_UnknownInitilizeError_Message,
                    OkText = AppResources.TaskSubmission_UnknownInitilizeError_Ok,
                },
            };
        }

        [DependsOn(nameof(IsInitialize))]
        private void UpdateInitializeLoadingDialog() {
            // Nothing happens until the view has appeared. If initialization finished first, the
            // call from ViewAppeared disposes the dialog without ever showing it.
            if (!this.ViewAppearedTcs.Task.IsCompleted) {
                return;
            }

            if (this.IsInitialize) {
                this.initializeLoadingDialog.Dispose();
            }
            else {
                this.initializeLoadingDialog.Show();
            }
        }

        /// <summary>
        /// Navigation parameter carrying the token id and the record id. Prepare unpacks it through
        /// Deconstruct.
        /// </summary>
        public class NavigationObject {

            public NavigationObject(Guid tokenId, Guid dataRecordId) {
                this.TokenId = tokenId;
                this.DataRecordId = dataRecordId;
            }

            public Guid DataRecordId { get; }
            public Guid TokenId { get; }

            public void Deconstruct(out Guid tokenId, out Guid dataRecordId) {
                tokenId = this.TokenId;
                dataRecordId = this.DataRecordId;
            }
        }
    }
}
