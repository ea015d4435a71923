/*
 * Builds and runs a chooser screen that offers two ways to transmit a data record and a summary of
 * the report mails that go with it. The factory first gathers two facts asynchronously: whether
 * the record has faulty values and whether task recipients can be fetched for the module's token.
 * It then builds the complete and forward action view models and the mail summary, and passes them
 * to the chooser. The chooser routes each action's Completed event and its own cancel command to
 * Close, which only raises CloseInteraction. The view is left to react to that interaction.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.Navigation;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordTransmissionChooser
{
    public class RecordTransmissionChooserViewModel : MvxViewModel
    {
        private AdvancedCommand cancelCommand;
        /// <summary>
        /// Kept in fields so the weak subscriptions stay reachable for this view model's lifetime.
        /// A subscription object that is not referenced can be collected and stop delivering
        /// Completed.
        /// </summary>
        private MvxWeakEventSubscription<IActionViewModel> completeRecordCompletedSubscription;
        private MvxWeakEventSubscription<IActionViewModel> forwardRecordCompletedSubscription;

        public RecordTransmissionChooserViewModel(IActionViewModel completeRecordChoice,
            IActionViewModel forwardRecordChoice, ISendReportSummaryViewModel sendReportSummary)
        {
            if (completeRecordChoice == null) throw new ArgumentNullException(nameof(completeRecordChoice));
            if (forwardRecordChoice == null) throw new ArgumentNullException(nameof(forwardRecordChoice));
            if (sendReportSummary == null) throw new ArgumentNullException(nameof(sendReportSummary));

            // Created before the subscriptions below, because their handlers call Close, which
            // raises this interaction.
            CloseInteraction = new MvxInteraction();

            CompleteRecordChoice = completeRecordChoice;
            ForwardRecordChoice = forwardRecordChoice;
            this.SendReportSummary = sendReportSummary;

            // Completion of either action closes the chooser, and the event arguments are ignored.
            // The weak subscription keeps the action from holding this view model alive.
            completeRecordCompletedSubscription = CompleteRecordChoice.WeakSubscribe(nameof(IActionViewModel.Completed), (_, __) => Close()); // NOSONAR
            forwardRecordCompletedSubscription = ForwardRecordChoice.WeakSubscribe(nameof(IActionViewModel.Completed), (_, __) => Close()); // NOSONAR
        }

        /// <summary>
        /// The without-permission title is chosen only when IsVisible compares equal to false; any
        /// other value selects the with-permission text.
        /// </summary>
        public string Title => ForwardRecordChoice.IsVisible == false
            ? AppResources.RecordTransmissionChooser_Title_WithoutTaskPermission
            : AppResources.RecordTransmissionChooser_Title_WithTaskPermission;

        public string ExplanationText => AppResources.RecordTransmissionChooser_Explanation;

        /// <summary>
        /// Fills the resource placeholder with the summary's total recipient count, so three
        /// recipients gives the text formatted with 3.
        /// </summary>
        public string SendEmailText => AppResources.RecordTransmissionChooser_SendEmail.FormatWith(this.SendReportSummary.Count);

        public string SendEmailTextInteractionHint => AppResources.RecordTransmissionChooser_SendEmailInteractionHint;

        public string SendEmailBackText => AppResources.RecordTransmissionChooser_SendEmailBack;

        /// <summary>
        /// Hidden when the summary counted no recipients.
        /// </summary>
        public bool IsSendEmailTextVisible => this.SendReportSummary.Count > 0;

        public IActionViewModel CompleteRecordChoice { get; }

        public IActionViewModel ForwardRecordChoice { get; }

        /// <summary>
        /// Created on first access and then reused; cancelling takes the same Close path as a
        /// completed action.
        /// </summary>
        public AdvancedCommand CancelCommand => cancelCommand ??
                                                (cancelCommand = new AdvancedCommand(AppResources.RecordTransmissionChooser_Cancel, Close));

        public MvxInteraction CloseInteraction { get; }

        public ISendReportSummaryViewModel SendReportSummary { get; }

        private void Close()
        {
            this.CloseInteraction.Raise();
        }
    }

    /// <summary>
    /// Registered as a singleton, so the factory keeps only injected services and no per-screen
    /// state.
    /// </summary>
    [Service(typeof(RecordTransmissionChooserViewModelFactory), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class RecordTransmissionChooserViewModelFactory
    {
        private readonly IMvxNavigationService navigationService;
        private readonly ILogService logService;
        private readonly IDataRecordInspector dataRecordInspector;
        private readonly ITaskRecipientsService taskRecipientsService;

        public RecordTransmissionChooserViewModelFactory(IMvxNavigationService navigationService, ILogService logService, IDataRecordInspector dataRecordInspector,
            ITaskRecipientsService taskRecipientsService)
        {
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            if (dataRecordInspector == null) throw new ArgumentNullException(nameof(dataRecordInspector));
            if (taskRecipientsService == null) throw new ArgumentNullException(nameof(taskRecipientsService));

            this.navigationService = navigationService;
            this.logService = logService;
            this.dataRecordInspector = dataRecordInspector;
            this.taskRecipientsService = taskRecipientsService;
        }

        public async Task<RecordTransmissionChooserViewModel> CreateAsync(ISmapModule smapModule, ISmapDataController smapDataController)
        {
            if (smapModule == null) throw new ArgumentNullException(nameof(smapModule));
            if (smapDataController == null) throw new ArgumentNullException(nameof(smapDataController));

            CompleteRecordChoiceViewModel completeRecordChoice = new CompleteRecordChoiceViewModel(smapModule, smapDataController, navigationService, logService);
            ForwardRecordChoiceViewModel forwardRecordChoice = 
                await CreateForwardRecordChoiceViewModelAsync(smapModule, smapDataController).ConfigureAwait(true);
            var sendReportSummaryViewModel = new SendReportSummaryViewModel(smapModule);

            var recordTransmissionChooserViewModel = new RecordTransmissionChooserViewModel(completeRecordChoice, forwardRecordChoice, sendReportSummaryViewModel);
            return recordTransmissionChooserViewModel;
        }

        /// <summary>
        /// Awaits the two checks one after the other: faulty values for the controller's current
        /// data record, then whether recipients can be fetched for the token's id. Both results go
        /// into the forward choice.
        /// </summary>
        private async Task<ForwardRecordChoiceViewModel> CreateForwardRecordChoiceViewModelAsync(ISmapModule smapModule,
            ISmapDataController smapDataController)
        {
            TokenDescriptor token = smapModule.Token;

            bool hasFaultyValues = await dataRecordInspector.HasFaultyValuesAsync(token, smapDataController.DataRecordId).ConfigureAwait(false);

            bool hasForwardingTaskPermission = await taskRecipientsService.CanGetAsync(token.TokenId).ConfigureAwait(false);

            var forwardRecordChoiceViewModel = new ForwardRecordChoiceViewModel(smapModule, this.navigationService, hasFaultyValues,
                hasForwardingTaskPermission);
            return forwardRecordChoiceViewModel;
        }
    }
}
