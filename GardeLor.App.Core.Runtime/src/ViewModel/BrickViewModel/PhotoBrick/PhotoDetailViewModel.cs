/*
 * Full-screen viewer for a photo brick, built on the shared image detail base, whose annotate and
 * reset steps are overridden here. Annotating navigates to the annotation screen with the module's
 * descriptor. Resetting asks for confirmation, clears the brick and closes this viewer.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick
{
  [Service(typeof(PhotoDetailViewModel))]
  public class PhotoDetailViewModel : AbstractImageDetailViewModel<PhotoBrickModule>
  {
    public PhotoDetailViewModel(IMvxNavigationService navigationService, ILogService logService, IUserDialogs userDialogs, ISmapModuleCache smapModuleCache)
        : base(navigationService, smapModuleCache, logService, userDialogs)
    {
      if (navigationService == null)
        throw new ArgumentNullException(nameof(navigationService));

      if (logService == null)
        throw new ArgumentNullException(nameof(logService));

      if (userDialogs == null)
        throw new ArgumentNullException(nameof(userDialogs));

      if (smapModuleCache == null)
        throw new ArgumentNullException(nameof(smapModuleCache));
    }

    public string AnnotatePhotoText => AppResources.PhotoBrick_DetailPage_Command_Annotate;
    public string ResetBrickText => AppResources.PhotoBrick_DetailPage_Command_Delete;

    protected override Task OpenPhotoDrawingViewAsync()
    {
      // With no module loaded, nothing is opened and a completed task is returned.
      if (BrickModule == null)
      {
        return Task.CompletedTask;
      }
      return NavigationService.Navigate<PhotoDetailAnnotateViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
    }

    protected override async Task ResetAsync()
    {
      if (!await userDialogs.ConfirmAsync(Messages.DeletePhoto))
      {
        return;
      }
      if (BrickModule != null)
      {
        await BrickModule.ResetBrickAsync();
      }
      // Reached only after a confirmed delete, and the viewer closes even if no module was loaded;
      // declining returns before any change.
      await NavigationService.Close(this);
    }
  }
}
