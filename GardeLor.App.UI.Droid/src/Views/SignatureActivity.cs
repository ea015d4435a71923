using System.Threading.Tasks;

using Acr.UserDialogs;

using Android.App;
using Android.Content.PM;

using MvvmCross.Platforms.Android.Presenters.Attributes;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// Landscape full screen pad on which the signature of a signature brick is written. A new
    /// signature replaces the stored one, so the pad starts empty.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = @"SignatureActivity", Theme = @"@style/Theme.AppTheme.NoTitleBar.Fullscreen",
        ScreenOrientation = ScreenOrientation.UserLandscape)]
    internal class SignatureActivity : AbstractSimpleDrawingPadActivity<SignatureViewModel>
    {
        protected override int? SaveButtonId => Resource.Id.button_save;
        protected override int? CancelButtonId => Resource.Id.button_cancel;
        protected override int? DeleteButtonId => Resource.Id.button_delete;

        protected override void OnViewModelSet()
        {
            // The layout goes in first, because the base looks up the drawing view and the
            // buttons in it.
            SetContentView(Resource.Layout.View_SignatureBrickDrawingView);
            base.OnViewModelSet();

            if (DrawingView != null)
            {
                DrawingView.ShowSignatureLine = true;
            }
        }

        protected override ConfirmConfig DiscardConfirmConfig => Messages.SignatureDiscardChanges;
        protected override ConfirmConfig ResetConfirmConfig => Messages.ConfirmSignatureBrickReset;

        protected override async Task SaveResultAsync()
        {
            // An empty pad saves nothing and keeps the stored signature.
            if (DrawingView == null || DrawingView.IsBlank)
            {
                return;
            }

            // The signature is cut to its strokes and fitted, centred, into the signature image
            // size; the sizes are read before the await leaves the UI thread.
            var width = Resources?.GetInteger(Resource.Integer.default_signature_image_width) ?? 1920;
            var height = Resources?.GetInteger(Resource.Integer.default_signature_image_height) ?? 1080;

            // The PNG stream is disposed only after the view model has saved it.
            using var signatureAsPng = await DrawingView.GetDrawingAsPngWithSizeAsync(width, height).ConfigureAwait(false);
            await ViewModel.SaveSignatureAsync(signatureAsPng);
        }
    }
}
