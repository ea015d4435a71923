/*
 * Makes a card open a bound popup on click and a context menu on long press, both given by
 * resource ids in the PopupCardView styled attributes. A click inflates the click layout through
 * the binding context, wires a copy button and dismissing buttons, and shows the result in a
 * centred popup window. A long press becomes available once OnInflated stores the binding context;
 * it shows the long-press menu. OnMenuItemClick then routes the chosen item to a command on the
 * bound brick view model, picked by the view model's type and the item id. The binding context's
 * DataContext supplies the view model for each menu action and for copying.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.UI.Droid.Helper;
using Resource = GardeLor.App.UI.Droid.Resource;
using View = Android.Views.View;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class PopupCardView : CardView,
        PopupMenu.IOnMenuItemClickListener,
        IMvxBindingContextOwner,
        IDoAfterInflation,
        View.IOnLongClickListener
    {
        /// <summary>
        /// A value of zero means the attribute is unset.
        /// </summary>
        private readonly int longPressMenuRes;
        private readonly int clickMenuRes;

        public PopupCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var styledAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.PopupCardView);

            try
            {
                longPressMenuRes = styledAttributes.GetResourceId(Resource.Styleable.PopupCardView_longPressMenuRes, 0);
                clickMenuRes = styledAttributes.GetResourceId(Resource.Styleable.PopupCardView_clickMenuRes, 0);
            }
            finally
            {
                styledAttributes.Recycle();
            }

            // A click handler is attached only when a click layout was given, and OpenDialog
            // checks this again.
            if (clickMenuRes != 0) Click += OpenDialog;
        }

        private void OpenDialog(object sender, EventArgs e)
        {
            if (clickMenuRes == 0) return;

            // BindingInflate binds the inflated layout against this card's binding context, so the
            // popup shows the same view model's data.
            var dialog = this.BindingInflate(clickMenuRes, null);
            AddClipboardClickHandlerToCopyButton(dialog);

            var maxWidth = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 480, Resources?.DisplayMetrics);
            var offset = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 80, Resources?.DisplayMetrics);
            // The width is the screen width minus 80 dp, capped at 480 dp, or 360 px when display
            // metrics are missing. For example, a 1080 px screen at density 2.75 gives 1080 − 220
            // = 860, under the 1320 cap. A 2560 px screen at density 2 gives 2400, which is capped
            // to 960.
            var width = Resources?.DisplayMetrics?.WidthPixels - offset ?? 360;

            if (width > maxWidth) width = maxWidth;

            var popupWindow = new PopupWindow(
                dialog,
                width,
                ViewGroup.LayoutParams.WrapContent)
            {
                Elevation = 50,
                Focusable = true
            };

            AddDismissClickHandlerToButtons(dialog, popupWindow);
            // Shown centred in the window that holds this card.
            popupWindow.ShowAtLocation(this, GravityFlags.Center, 0, 0);
        }

        private void AddClipboardClickHandlerToCopyButton(View dialog)
        {
            // Only a button with the copy id gets the clipboard handler; layouts without one are
            // left as they are.
            if (dialog.FindViewById<Button>(Resource.Id.PopupText_CopyButton) is { } button)
            {
                button.Click += CopyToClipBoard;
            }
        }

        private static void AddDismissClickHandlerToButtons(View dialog, PopupWindow popupWindow)
        {
            // Only direct Button children of the root get the dismiss handler. Buttons nested
            // deeper do not, and a root that is not a ViewGroup gets none. A copy button placed
            // directly under the root therefore copies and also closes the popup.
            if (dialog is not ViewGroup container) return;

            for (int i = 0; i < container.ChildCount; i++)
            {
                if (container.GetChildAt(i) is Button button)
                {
                    button.Click += (_, _) => popupWindow.Dismiss();
                }
            }
        }

        private void CopyToClipBoard(object sender, EventArgs e)
        {
            // Only a scan-code brick has a value to copy. A null binding context casts to null,
            // and the method returns.
            if (((IMvxDataConsumer)BindingContext)?.DataContext is not Core.Runtime.ViewModel.BrickViewModel.ScanCodeBrickViewModel vm) return;

            var scannedValue = vm.Value;

            if (Context?.GetSystemService(Context.ClipboardService) is ClipboardManager manager)
            {
                // The scanned value serves as both the clip's label and its text.
                manager.PrimaryClip = Android.Content.ClipData.NewPlainText(scannedValue, scannedValue);
            }
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            // Returning false leaves unhandled items to the menu's default handling.
            if (BindingContext == null || item == null) return false;
            // Checks run in this order, and the first matching pair of view model type and item id
            // wins. A view model of a matching type with an unlisted id falls through to later
            // checks and finally to false.
            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.AudioRecordBrickViewModel audioRecordVm
                && item.ItemId == Resource.Id.AudioRecordPopupEntry_Delete)
            {
                audioRecordVm.ResetCommand.Execute();
                return true;
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.MultiSelectBrickViewModel multiselectBrickVm
                && item.ItemId == Resource.Id.MultiSelectInputPopupEntry_Delete)
            {
                multiselectBrickVm.ResetCommand.Execute();
                return true;
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.SelectBrickViewModel selectInputVm
                && item.ItemId == Resource.Id.SelectInputPopupEntry_Delete)
            {
                selectInputVm.ResetCommand.Execute();
                return true;
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.DataSetBrickViewModel dataSetVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.DataSetInputPopupEntry_Delete:
                        dataSetVm.ResetCommand.Execute();
                        return true;
                    case Resource.Id.DataSetInputPopupEntry_Search:
                        // Async commands are started without awaiting, so the item counts as
                        // handled at once.
                        dataSetVm.SearchCommand.ExecuteAsync();
                        return true;
                }
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.PhotoBrick.PhotoBrickViewModel photoBrickVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.PhotoPopupEntry_Edit:
                        photoBrickVm.OpenPhotoDrawingViewCommand.ExecuteAsync();
                        return true;
                    case Resource.Id.PhotoPopupEntry_Delete:
                        photoBrickVm.ResetBrickCommand.Execute();
                        return true;
                }
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.SketchBrickViewModel sketchBrickVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.SketchPopupEntry_Delete:
                        sketchBrickVm.ResetBrickCommand.Execute();
                        return true;
                    case Resource.Id.SketchPopupEntry_Edit:
                        sketchBrickVm.EditSketchCommand.ExecuteAsync();
                        return true;
                }
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.SignatureBrickViewModel signatureBrickVm
                && item.ItemId == Resource.Id.SignaturePopupEntry_Delete)
            {
                signatureBrickVm.ResetBrickCommand.Execute();
                return true;
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.TimestampBrickViewModel timestampBrickVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.TimestampPopupEntry_Delete:
                        timestampBrickVm.ResetCommand.Execute();
                        return true;
                    case Resource.Id.TimestampPopupEntry_Edit:
                        timestampBrickVm.TimestampCommand.Execute();
                        return true;
                }
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.ScanCodeBrickViewModel scanCodeInputVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.ScanCodeInputPopupEntry_Delete:
                        scanCodeInputVm.ResetCommand.Execute();
                        return true;
                    case Resource.Id.ScanCodeInputPopupEntry_Edit:
                        scanCodeInputVm.ScanCodeCommand.ExecuteAsync();
                        return true;
                    case Resource.Id.ScanCodeInputPopupEntry_Copy:
                        // Copying from the menu uses the same path as the popup's copy button.
                        CopyToClipBoard(this, null);
                        return true;
                }
            }

            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.GpsPositionBrickViewModel gpsInputVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.GpsInputPopupEntry_DisplayMap:
                        {
                            var lat = gpsInputVm.Latitude;
                            var lng = gpsInputVm.Longitude;

                            // Missing coordinates or a missing map URI still consume the click,
                            // but nothing opens.
                            if (lat is null || lng is null || gpsInputVm.GoogleMapsUri is null) return true;

                            // ReSharper disable PossibleInvalidOperationException
                            var googleMapsHelper = new GoogleMapsHelper(
                                lat.Value,
                                lng.Value,
                                gpsInputVm.Header,
                                gpsInputVm.GoogleMapsUri,
                                gpsInputVm.CantOpenMapAlertConfig);
                            // ReSharper restore PossibleInvalidOperationException

                            Async.Run(googleMapsHelper.StartGoogleMaps());
                            return true;
                        }
                    case Resource.Id.GpsInputPopupEntry_Reset:
                        gpsInputVm.ResetCommand.Execute();
                        return true;
                    case Resource.Id.GpsInputPopupEntry_UpdateGps:
                        gpsInputVm.GetCurrentPositionCommand.Execute();
                        return true;
                }
            }
            
            if (((IMvxDataConsumer)BindingContext).DataContext is Core.Runtime.ViewModel.BrickViewModel.AttachmentBrickViewModel attachmentBrickVm)
            {
                switch (item.ItemId)
                {
                    case Resource.Id.AttachmentPopupEntry_Reset:
                        attachmentBrickVm.ResetCommand.ExecuteAsync();
                        return true;
                    case Resource.Id.AttachmentPopupEntry_Replace:
                        attachmentBrickVm.ReplaceCommand.ExecuteAsync();
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs after inflation. Until then BindingContext is unset and no long-click listener
        /// exists.
        /// </summary>
        public void OnInflated(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
            SetOnLongClickListener(this);
            LongClickable = true;
        }

        /// <summary>
        /// The menu is anchored to the pressed view. Returning true marks the long press as
        /// consumed, so no click follows it.
        /// </summary>
        bool IOnLongClickListener.OnLongClick(View v)
        {
            var popup = new PopupMenu(Context, v);
            popup.MenuInflater?.Inflate(longPressMenuRes, popup.Menu);
            popup.SetOnMenuItemClickListener(this);
            popup.Show();

            return true;
        }

        /// <summary>
        /// Set by OnInflated. The menu and copy actions read its DataContext.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; }
    }
}
