/*
 * Backs the separate page that lists the contents of a group brick. Once the base class has loaded
 * the group module, it builds a brick view model manager from the module's child modules,
 * publishes the resulting collection through Bricks and raises Loaded. The virgin flag moves in
 * two directions. If the group is already not virgin when loaded, every child view model deriving
 * from AbstractBrickViewModel is marked the same way. Closing the page clears the group's flag
 * before the base closes it.
 */
using System;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.SubpageGroupBrick
{
    [Service(typeof(SubpageGroupBrickDetailViewModel))]
    public class SubpageGroupBrickDetailViewModel : AbstractBrickDetailViewModel<GroupBrickModule>, IBrickContainingViewModel
    {
        /// <summary>
        /// Null until BrickModuleLoaded runs. It is replaced on every load, and Bricks then reads
        /// from the new manager.
        /// </summary>
        private IBrickViewModelManager brickViewModelManager;
        private readonly IBrickViewModelManagerFactory brickViewModelManagerFactory;

        public event Action Loaded;

        public SubpageGroupBrickDetailViewModel(
            IMvxNavigationService navigationService,
            ILogService logService,
            IUserDialogs userDialogs,
            ISmapModuleCache smapModuleCache,
            IBrickViewModelManagerFactory brickViewModelManagerFactory)
            : base(
                navigationService,
                logService,
                userDialogs,
                smapModuleCache)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException("userDialogs");
            }

            if (smapModuleCache == null)
            {
                throw new ArgumentNullException("smapModuleCache");
            }

            if (brickViewModelManagerFactory == null)
            {
                throw new ArgumentNullException("brickViewModelManagerFactory");
            }

            this.brickViewModelManagerFactory = brickViewModelManagerFactory;
        }

        /// <summary>
        /// Empty string rather than null while no module is loaded or the brick has no label.
        /// </summary>
        public string GroupHeader => BrickModule?.Brick.Label ?? string.Empty;

        /// <summary>
        /// Before loading, returns a new empty read-only collection on every read, so bindings
        /// never receive null.
        /// </summary>
        public ReadOnlyObservableCollection<IBrickViewModel> Bricks => this.brickViewModelManager?.BrickViewModels ?? new ReadOnlyObservableCollection<IBrickViewModel>(new ObservableCollection<IBrickViewModel>());

        protected override string LoadingErrorDialogMessage => AppResources.GroupBrickDetailViewModel_LoadingErrorDialog_Message;

        protected override void BrickModuleLoaded()
        {
            var brickModule = this.BrickModule;
            if (brickModule == null) return;

            // The manager must exist before the change is raised; otherwise the view would rebind
            // to the empty fallback collection.
            this.brickViewModelManager = this.brickViewModelManagerFactory.Create(brickModule.ChildModules);
            this.RaisePropertyChanged(() => this.Bricks);
            
            // Iterates Bricks, which now reads from the new manager. Only AbstractBrickViewModel
            // instances are unset; other types are skipped.
            if (!brickModule.IsVirgin)
            {
                foreach (var brickViewModel in this.Bricks)
                {
                    if (brickViewModel is AbstractBrickViewModel s)
                    {
                        s.UnsetVirgin();
                    }
                }
            }

            // Raised last, after the children exist and their flags are adjusted, so subscribers
            // see the finished list.
            this.Loaded?.Invoke();
        }

        /// <summary>
        /// Clears the group's flag first, so the group counts as visited once this page closes,
        /// then hands over to the base close.
        /// </summary>
        public override void CloseView()
        {
            if (this.BrickModule != null)
            {
                this.BrickModule.IsVirgin = false;
            }
            
            base.CloseView();
        }
    }
}
