/*
 * Inline view model for a photo brick, registered under the name "Photo" so the factory resolves
 * it for bricks of that type. It offers commands to take a picture or choose a stored one, both
 * carried out by the brick module. Two more commands open the photo viewer or the annotation
 * screen, each navigated to with the module's descriptor. Every command is created on first access
 * and reused afterwards.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick
{
  [Service(typeof(IIdentifiedBrickViewModel), "Photo")]
  public class PhotoBrickViewModel : AbstractFileViewModel<global::GardeLor.App.Core.Services.BrickModules.PhotoBrickModule, Model.Definition.PhotoBrick>
  {
    private readonly IMvxNavigationService navigationService;

    private AsyncCommand takePictureCommand;
    private AsyncCommand choosePictureCommand;
    private AsyncCommand openPhotoViewerCommand;
    private AsyncCommand openPhotoDrawingViewCommand;

    public PhotoBrickViewModel(global::GardeLor.App.Core.Services.BrickModules.PhotoBrickModule brickModule, IMvxNavigationService navigationService) : base(brickModule)
    {
      if (brickModule == null)
        throw new ArgumentNullException(nameof(brickModule));

      this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
    }

    public string TakePictureText => AppResources.PhotoBrickTakePhotoButtonTitle;

    public bool AllowStoredImages => BrickModule.Brick.AllowStoredImages;

    /// <summary>
    /// No can-execute condition is given here, while the gallery command below is gated by the
    /// brick's AllowStoredImages flag.
    /// </summary>
    public AsyncCommand TakePictureCommand => takePictureCommand ?? (takePictureCommand = new AsyncCommand(BrickModule.TakePictureAsync, null));

    public string ChoosePictureText => AppResources.PhotoBrickFromGalleryButtonTitle;

    /// <summary>
    /// The lambda reads AllowStoredImages again on each check instead of capturing its value once.
    /// </summary>
    public AsyncCommand ChoosePictureCommand => choosePictureCommand ?? (choosePictureCommand = new AsyncCommand(BrickModule.ChoosePictureAsync, () => AllowStoredImages));

    public AsyncCommand OpenPhotoViewerCommand => openPhotoViewerCommand ?? (openPhotoViewerCommand = new AsyncCommand(OpenPhotoViewerAsync));

    public string OpenPhotoDrawingViewText => AppResources.PhotoBrick_PhotoFlyOutCommand_AnnotatePhoto;

    public AsyncCommand OpenPhotoDrawingViewCommand => openPhotoDrawingViewCommand ?? (openPhotoDrawingViewCommand = new AsyncCommand(OpenPhotoDrawingViewAsync));

    public string ResetBrickText => AppResources.PhotoBrick_PhotoFlyOutCommand_Delete;

    private Task OpenPhotoDrawingViewAsync()
    {
      return navigationService.Navigate<PhotoDetailAnnotateViewModel, Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
    }

    private Task OpenPhotoViewerAsync()
    {
      return navigationService.Navigate<PhotoDetailViewModel, Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
    }

    /// <summary>
    /// Null whenever the module has no data field.
    /// </summary>
    public string FileName => BrickModule.DataField?.FileName;
  }
}
