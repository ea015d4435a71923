/*
 * Drives the inline sketch brick with two navigation commands that pass the module descriptor: one
 * opens the sketch editor, the other opens the sketch viewer. HasBackgroundImage reports whether
 * the brick definition names a background image asset. The button labels come from localized
 * resources.
 */
using GardeLor.App.Core.Model;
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
    [Service(typeof(IIdentifiedBrickViewModel), BrickModuleTypes.Sketch, ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SketchBrickViewModel: AbstractFileViewModel<SketchBrickModule, SketchBrick>
    {
        #region Constructor

        /// <summary>
        /// The navigation service is stored only after both arguments pass their null checks.
        /// </summary>
        public SketchBrickViewModel(SketchBrickModule brickModule, IMvxNavigationService navigationService) : base(brickModule)
        {
            if (brickModule is null)
            {
                throw new System.ArgumentNullException(nameof(brickModule));
            }

            if (navigationService is null)
            {
                throw new System.ArgumentNullException(nameof(navigationService));
            }

            this.navigationService = navigationService;
        }

        #endregion

        private readonly IMvxNavigationService navigationService;
        /// <summary>
        /// Both commands are created on first access and reused afterwards.
        /// </summary>
        private AsyncCommand editSketchCommand;
        private AsyncCommand openPhotoViewerCommand;

        public string TakeSketchText => AppResources.SketchBrickMakeSketchButtonTitle;

        public string EditSketchText => AppResources.SketchBrick_EditSketch_Text;

        #region Commands

        public AsyncCommand EditSketchCommand
        {
            get
            {
                return editSketchCommand ??= new AsyncCommand(NavigateToSketchPageAsync);
            }
        }

        public AsyncCommand OpenPhotoViewerCommand
        {
            get
            {
                return openPhotoViewerCommand ??= new AsyncCommand(OpenPhotoViewerAsync);
            }
        }

        public string ResetBrickText => AppResources.SketchBrick_ResetBrick_Text;

        #endregion

        #region Properties

        /// <summary>
        /// True only when the definition has a background image asset; whether that asset exists is
        /// not checked here.
        /// </summary>
        public bool HasBackgroundImage => Brick.BackgroundImageAsset != null;

        #endregion

        #region Methods

        /// <summary>
        /// Public, so it can be called directly as well as through EditSketchCommand.
        /// </summary>
        public Task NavigateToSketchPageAsync() => navigationService.Navigate<SketchViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

        /// <summary>
        /// Opens the sketch viewer page rather than the editor.
        /// </summary>
        private Task OpenPhotoViewerAsync() => navigationService.Navigate<SketchDetailViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

        #endregion
    }
}
