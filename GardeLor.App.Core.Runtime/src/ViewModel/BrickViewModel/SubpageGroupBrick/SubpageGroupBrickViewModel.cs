/*
 * Represents a group brick in a list as a single entry that leads to its own page. It shows the
 * group's label and description, using a localized fallback text when the description is empty,
 * and navigates to the group detail view on command. Its virgin state is read from and written to
 * the group module itself, so it stays in step with the detail page, which clears the same flag
 * when it closes.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.SubpageGroupBrick
{
    [Service(typeof(IIdentifiedBrickViewModel), "SimpleGroup")]
    public class SubpageGroupBrickViewModel : AbstractBrickViewModel<GroupBrickModule, GroupBrick>
    {
        private readonly IMvxNavigationService navigationService;
        private AsyncCommand navigateToDetailCommand;

        public SubpageGroupBrickViewModel(
            GroupBrickModule brickModule,
            IMvxNavigationService navigationService
        ) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }
            
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            // Only groups configured to display on their own page may use this view model; any
            // other group throws InvalidOperationException.
            if (!brickModule.DisplayOnOwnPage)
            {
                throw new System.InvalidOperationException("group must be configured as subpage");
            }
            
            this.navigationService = navigationService;
            isChangeVirginExplicit = true;
        }

        /// <summary>
        /// Always null; the group's label is exposed through Title instead.
        /// </summary>
        public override string Header => null;

        public string Title => this.Brick.Label ?? string.Empty;
        
        public string Description => this.Brick.Description ?? string.Empty;

        /// <summary>
        /// Uses the localized fallback text whenever IsNullOrEmpty is true for the description, and
        /// otherwise returns the description unchanged.
        /// </summary>
        public string DescriptionAndFallback => this.Brick.Description.IsNullOrEmpty() 
            ? AppResources.GroupBrick_DescriptionFallback 
            : this.Brick.Description;

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public AsyncCommand NavigateToDetailCommand => this.navigateToDetailCommand ?? (this.navigateToDetailCommand = new AsyncCommand(this.NavigateToDetailAsync));

        /// <summary>
        /// Writes the flag on the module, not on this view model, then refreshes every bound
        /// property at once.
        /// </summary>
        public override void UnsetVirgin()
        {
            this.BrickModule.IsVirgin = false;
            this.RaiseAllPropertiesChanged();
        }

        public override bool IsVirgin => this.BrickModule.IsVirgin;

        /// <summary>
        /// Passes the module descriptor so the detail view model opens this same group.
        /// </summary>
        private Task<bool> NavigateToDetailAsync()
        {
            return navigationService.Navigate<SubpageGroupBrickDetailViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
        }
    }
}
