/*
 * A fullscreen landscape activity for drawing annotations over a photo. The drawing-pad base class
 * handles the save, cancel and delete buttons and the confirm dialogs. This subclass supplies the
 * button ids and message configs, loads the current and original images into the drawing view, and
 * saves the drawing as a JPEG through the view model.
 */
using System.Threading.Tasks;

using Acr.UserDialogs;

using Android.App;
using Android.Content.PM;

using MvvmCross.Platforms.Android.Presenters.Attributes;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.PhotoBrick;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxActivityPresentation]
    [Activity(Label = @"PhotoAnnotationActivity", Theme = @"@style/Theme.AppTheme.NoTitleBar.Fullscreen",
        ScreenOrientation = ScreenOrientation.UserLandscape)]
    internal class PhotoAnnotationActivity : AbstractSimpleDrawingPadActivity<PhotoDetailAnnotateViewModel>
    {
        protected override int? SaveButtonId => Resource.Id.button_save;
        protected override int? CancelButtonId => Resource.Id.button_cancel;
        protected override int? DeleteButtonId => Resource.Id.button_delete;

        protected override void OnViewModelSet()
        {
            // The pad's layout (drawing view and buttons) is set before the base looks up its views.
            SetContentView(Resource.Layout.View_SketchBrickDrawingView);
            base.OnViewModelSet();
            // FilePath becomes the visible background, and OriginalFilePath the image a reset
            // returns to. Each is set only when present.
            if (ViewModel.FilePath != null)
            {
               DrawingView?.SetBackgroundImage(ViewModel.FilePath);
            }

            if(ViewModel.OriginalFilePath != null)
            {
               DrawingView?.SetResetBackgroundImage(ViewModel.OriginalFilePath);
            }
            
            // The view model's maximum dimension is passed to the drawing view.
            DrawingView?.SetMaxDimension(ViewModel.MaxImageDimension);
        }

        protected override ConfirmConfig DiscardConfirmConfig => Messages.ConfirmPhotoAnnotateDiscardChanges;
        protected override ConfirmConfig ResetConfirmConfig => Messages.ConfirmPhotoBrickAnnotationsReset;

        /// <summary>
        /// A missing or blank drawing saves nothing. The JPEG stream is disposed after the view
        /// model saves it. Because of ConfigureAwait(false), the save call may run off the UI
        /// thread.
        /// </summary>
        protected override async Task SaveResultAsync()
        {
            if (DrawingView == null || DrawingView.IsBlank)
            {
                return;
            }
            
            using var drawingAsJpegAsync = await DrawingView.GetDrawingAsJpegAsync().ConfigureAwait(false);
            await ViewModel.SaveAnnotatedPictureAsync(drawingAsJpegAsync);
        }
    }
}
