using System;
using System.Threading.Tasks;

using Acr.UserDialogs;

using Android.App;
using Android.Content.PM;
using Android.Views;

using MvvmCross.Platforms.Android.Presenters.Attributes;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// Landscape full screen pad for a sketch brick, with undo and redo. The stored sketch is
    /// drawn on again; a reset goes back to the form's background image, or to a blank pad when
    /// the brick has none.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = @"SketchActivity", Theme = @"@style/Theme.AppTheme.NoTitleBar.Fullscreen",
        ScreenOrientation = ScreenOrientation.UserLandscape)]
    internal class SketchActivity : AbstractSimpleDrawingPadActivity<SketchViewModel>
    {
        private View undoButton;
        private View redoButton;

        protected override int? SaveButtonId => Resource.Id.button_save;
        protected override int? CancelButtonId => Resource.Id.button_cancel;
        protected override int? DeleteButtonId => Resource.Id.button_delete;

        protected override void OnViewModelSet()
        {
            // The layout goes in first, because the base looks up the drawing view and the
            // buttons in it.
            SetContentView(Resource.Layout.View_SketchBrickDrawingView);
            base.OnViewModelSet();

            var imageFilePath = ViewModel.FilePath ?? ViewModel.BackgroundImageFilePath;
            if (imageFilePath != null)
            {
                DrawingView?.SetBackgroundImage(imageFilePath);
            }

            if (ViewModel.BackgroundImageFilePath != null)
            {
                DrawingView?.SetResetBackgroundImage(ViewModel.BackgroundImageFilePath);
            }

            undoButton = FindViewById(Resource.Id.button_undo);
            redoButton = FindViewById(Resource.Id.button_redo);

            if (DrawingView != null)
            {
                // The buttons follow the view: enabled only while there is a stroke to undo or
                // to redo.
                DrawingView.CanUndoChanged += OnCanUndoChanged;
                DrawingView.CanRedoChanged += OnCanRedoChanged;
            }

            if (undoButton != null)
            {
                undoButton.Enabled = false;
                undoButton.Click += OnUndo;
            }

            if (redoButton != null)
            {
                redoButton.Enabled = false;
                redoButton.Click += OnRedo;
            }
        }

        private void OnCanUndoChanged(object sender, bool canUndo)
        {
            if (undoButton != null)
            {
                undoButton.Enabled = canUndo;
            }
        }

        private void OnCanRedoChanged(object sender, bool canRedo)
        {
            if (redoButton != null)
            {
                redoButton.Enabled = canRedo;
            }
        }

        private async void OnUndo(object sender, EventArgs e)
        {
            if (DrawingView != null)
            {
                await DrawingView.UndoAsync().ConfigureAwait(true);
            }
        }

        private void OnRedo(object sender, EventArgs e)
        {
            DrawingView?.Redo();
        }

        protected override ConfirmConfig DiscardConfirmConfig => Messages.ConfirmSketchDiscardChanges;
        protected override ConfirmConfig ResetConfirmConfig => Messages.ConfirmSketchBrickReset;

        protected override async Task SaveResultAsync()
        {
            // A blank pad saves nothing and keeps the stored sketch.
            if (DrawingView == null || DrawingView.IsBlank)
            {
                return;
            }

            // The sketch brick stores PNG; the PNG stream is disposed only after the view model
            // has saved it.
            using var sketchAsPng = await DrawingView.GetDrawingAsPngAsync().ConfigureAwait(false);
            await ViewModel.SaveSketchAsync(sketchAsPng);
        }
    }
}
