/*
 * Drives the inline signature brick. It offers two navigation commands, and both pass the module's
 * descriptor to the target page: one opens the signature viewer, the other opens the capture page.
 * The button labels come from the app's localized resources.
 */
using GardeLor.App.Core.Model;
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), BrickModuleTypes.Signature, ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SignatureBrickViewModel: AbstractFileViewModel<SignatureBrickModule, SignatureBrick>
    {
        #region Constructor

        /// <summary>
        /// The navigation service is stored only after both arguments pass their null checks; the
        /// base receives the module before it is checked.
        /// </summary>
        public SignatureBrickViewModel(SignatureBrickModule brickModule, IMvxNavigationService navigationService)
            : base(brickModule)
        {
            if (brickModule is null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            this.navigationService = navigationService;
        }

        #endregion

        #region Private fields

        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Created on first access and reused; the same applies to the field below.
        /// </summary>
        private AsyncCommand openSignatureViewerCommand;
        private AsyncCommand takeSignatureCommand;

        #endregion

        public AsyncCommand OpenSignatureViewerCommand
        {
            get
            {
                return openSignatureViewerCommand ??= new AsyncCommand(OpenSignatureViewerAsync);
            }
        }

        /// <summary>
        /// The target page receives the module descriptor rather than the module itself.
        /// </summary>
        private Task OpenSignatureViewerAsync() => navigationService.Navigate<SignatureDetailViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

        #region Commands

        public string ResetBrickText => AppResources.SignatureBrick_ResetBrick_Text;

        public string TakeSignatureText => AppResources.SignatureBrick_TakeSignature_Text;

        public AsyncCommand TakeSignatureCommand
        {
            get
            {
                return takeSignatureCommand ??= new AsyncCommand(NavigateToSignaturePageAsync);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Also public, so it can be called directly as well as through TakeSignatureCommand.
        /// </summary>
        public Task NavigateToSignaturePageAsync() => navigationService.Navigate<SignatureViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

        #endregion
    }
}
