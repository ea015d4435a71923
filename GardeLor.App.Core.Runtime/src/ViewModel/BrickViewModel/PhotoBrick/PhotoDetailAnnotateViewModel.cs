/*
 * Backs the screen where a photo brick's picture is drawn on. It exposes the current and original
 * file paths and the size limit from the brick, and it saves the annotated image through the
 * module. It refreshes all bound properties whenever the module reports a change. That
 * subscription is added once the base class reports the module loaded, and it is removed when the
 * view disappears.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick
{
  [Service(typeof(PhotoDetailAnnotateViewModel))]
  public class PhotoDetailAnnotateViewModel : AbstractBrickDetailViewModel<PhotoBrickModule>, IHasGoBackAction
  {
    public PhotoDetailAnnotateViewModel(IMvxNavigationService navigationService, ILogService logService, IUserDialogs userDialogs, ISmapModuleCache smapModuleCache)
        : base(navigationService, logService, userDialogs, smapModuleCache)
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

    public string FilePath => BrickModule?.FilePath;

    public string OriginalFilePath => BrickModule?.OriginalFilePath;

    public int? MaxImageDimension => BrickModule?.Brick.MaxImageDimension;

    public event Action GoBackAction;

    public void ExecuteGoBackAction()
    {
      // With no handler attached, going back closes the view; with one attached, the handler alone
      // decides and the view is not closed here.
      if (GoBackAction == null)
      {
        CloseView();
      }
      else
      {
        GoBackAction();
      }
    }

    public async Task SaveAnnotatedPictureAsync(Stream photoStream)
    {
      if (photoStream == null)
        throw new ArgumentNullException(nameof(photoStream));

      if (BrickModule != null)
      {
        // No module loaded means the stream is ignored; nothing after this await touches view
        // state, so resuming off the UI thread is harmless.
        await BrickModule.SaveAnnotatedPictureAsync(photoStream).ConfigureAwait(false);
      }
    }

    public override void ViewDisappeared()
    {
      base.ViewDisappeared();
      UnbindEvents();
    }

    public void UnbindEvents()
    {
      if (BrickModule != null)
      {
        BrickModule.BrickModuleChanged -= RaiseAllPropertiesChangedWithoutWait;
      }
    }

    protected override void BrickModuleLoaded()
    {
      if (BrickModule != null)
      {
        BrickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;
      }
    }

    public void ConfirmAndClose()
    {
      var confirmConfig = Messages.ConfirmPhotoAnnotateDiscardChanges;
      // The dialog does not block: ConfirmAndClose returns at once, and CloseView runs later from
      // the callback, only if the user confirms.
      confirmConfig.OnAction = b =>
      {
        if (b)
        {
          CloseView();
        }
      };

      userDialogs.Confirm(confirmConfig);
    }
  }
}
