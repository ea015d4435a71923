/*
 * Lets the user search and pick one task recipient for a token. Prepare receives the token id
 * before Initialize, which loads that token's stored recipients through the recipients service.
 * Their emails fill PotentialRecipients, filtered by SearchTerm. Choosing an email closes the
 * screen and returns the matching recipient, while closing without a choice returns none. Missing
 * permission, or a restore from saved state, closes the view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    [Service(typeof(TaskSelectRecipientViewModel), ServiceBehaviour.NewInstance)]
    public class TaskSelectRecipientViewModel : BaseViewModel<Guid, TaskRecipient>,
        IContainsDependOnCollection
    {
        /// <summary>
        /// Full loaded list kept apart from the displayed emails, so filtering never loses
        /// recipients and a selection can be mapped back to its recipient object.
        /// </summary>
        private readonly List<TaskRecipient> allPotentialRecipients;
        private readonly IMvxNavigationService navigationService;
        private readonly ITaskRecipientsService taskRecipientsService;
        private string searchTerm;
        private AsyncCommand<string> selectRecipientCommand;
        private AsyncCommand closeCommand;
        private Guid jalrefenTokenId;
        /// <summary>
        /// Set only when the view model is rebuilt from a saved bundle, which happens before
        /// Initialize runs.
        /// </summary>
        private bool isResuming;

        public TaskSelectRecipientViewModel(IMvxNavigationService navigationService,
            ITaskRecipientsService taskRecipientsService)
            : base(navigationService)
        {
            this.allPotentialRecipients = new List<TaskRecipient>();
            this.PotentialRecipients = new MvxObservableCollection<string>();
            this.navigationService = navigationService.EnsureNotNull(nameof(navigationService));
            this.taskRecipientsService = taskRecipientsService.EnsureNotNull(nameof(taskRecipientsService));
            this.DependOnCollectionAdapter = new DependOnCollectionAdapter(this);
        }

        [DependsOn(nameof(PotentialRecipients))]
        public bool HasNoSearchResults => !this.PotentialRecipients.Any();

        public MvxObservableCollection<string> PotentialRecipients { get; }

        public string SearchTerm
        {
            get => this.searchTerm;
            set => this.SetProperty(ref this.searchTerm, value, nameof(this.SearchTerm));
        }

        public string PageTitle => AppResources.TaskSelectRecipient_PageHeader_Title;

        public string SearchPlaceholderText => AppResources.TaskSelectRecipient_SearchBox_Placeholder;

        public string NoSearchResultsText => AppResources.TaskSelectRecipient_NoSearchResults_Text;

        [DependsOn(nameof(PotentialRecipients))]
        public AsyncCommand<string> SelectRecipientCommand =>
            this.selectRecipientCommand ?? (this.selectRecipientCommand = new AsyncCommand<string>(this.SelectRecipientAsync, this.CanSelectRecipient));

        public AsyncCommand CloseCommand =>
            this.closeCommand ?? (this.closeCommand = new AsyncCommand(this.CloseAsync));

        public DependOnCollectionAdapter DependOnCollectionAdapter { get; }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            this.isResuming = true;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // A screen restored from saved state is closed instead of being shown again.
            if (this.isResuming)
            {
                this.CloseView();
            }

            try
            {
                // Uses the token id stored by Prepare. InsufficientPermissionsException is raised
                // here when the stored list is missing or unreadable.
                var recipients = await this.taskRecipientsService.GetAsync(this.jalrefenTokenId);
                this.allPotentialRecipients.Clear();
                this.allPotentialRecipients.AddRange(recipients);
                this.UpdateRecipients();
            }
            catch (InsufficientPermissionsException)
            {
                this.CloseView();
            }
        }

        public override void Prepare(Guid tokenId)
        {
            this.jalrefenTokenId = tokenId;
        }

        /// <summary>
        /// Only emails currently shown in the filtered list can be selected. A recipient hidden by
        /// the search term is rejected.
        /// </summary>
        private bool CanSelectRecipient(string result)
        {
            return this.PotentialRecipients.Contains(result);
        }

        private Task CloseAsync()
        {
            return this.NavigationService.Close(this);
        }

        /// <summary>
        /// Matches by email to pick the recipient object returned to the caller. The result is null
        /// when no loaded recipient has that email.
        /// </summary>
        private Task SelectRecipientAsync(string result)
        {
            var selectedRecipient = this.allPotentialRecipients.SingleOrDefault(x => x.Email == result);
            return this.navigationService.Close(this, selectedRecipient);
        }

        /// <summary>
        /// The DependsOn attribute ties this refresh to SearchTerm. Initialize also calls it after
        /// loading recipients.
        /// </summary>
        [DependsOn(nameof(SearchTerm))]
        private void UpdateRecipients()
        {
            // OfType<string>() drops recipients whose email is null, so neither the list nor the
            // filter sees nulls.
            var allEmails = this.allPotentialRecipients.Select(x => x.Email).OfType<string>();

            if (this.SearchTerm.IsNullOrEmpty())
            {
                this.PotentialRecipients.ClearAndAddRange(allEmails);
                return;
            }

            // Case-insensitive substring match using the current UI culture. For example, the
            // search term "ann" and an email containing "Ann" both become "ANN", so that email is
            // kept.
            var culture = CultureInfo.CurrentUICulture;

            var filteredRecipients = allEmails
                .Where(x => x.ToUpper(culture).Contains(this.SearchTerm.ToUpper(culture)));
            this.PotentialRecipients.ClearAndAddRange(filteredRecipients);
        }
    }
}
