/*
 * Shows a date field and a time field inside a frame, and lets a click on the layout's image view
 * start the first entry of a value into the bound DateBrickViewModel. The click reaches
 * StartInitialInput through a weak subscription made in the constructor. When the view model shows
 * both fields, the current local date and time are written straight into it. When it shows only
 * one, that field's picker opens and InitialDialogClosed handles its close. Both handlers return
 * early while DataContext is not a DateBrickViewModel.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;
using NodaTime;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared;
using AndroidX.Core.Content;

namespace GardeLor.App.UI.Droid.Controls
{
    public sealed class EmptyStateDateTimeView : FrameLayout, IMvxDataConsumer
    {
        private readonly DateEditText dateEditText;
        private readonly TimeEditText timeEditText;

        public EmptyStateDateTimeView(Context context, IAttributeSet attrs = null) : this(context, attrs, 0, 0)
        {
        }

        public EmptyStateDateTimeView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes = 0)
            : base(context, attrs, defStyleAttr, defStyleRes)

        {
            LayoutInflater.FromContext(context)?.Inflate(Resource.Layout.empty_state_datetime_brick_single, this, true);
            // Both fields must exist in the inflated layout, because a missing one makes
            // construction throw.
            dateEditText = FindViewById<DateEditText>(Resource.Id.EditTextView_EditDate) ?? throw new Exception("Could not find DateEditTextView");
            timeEditText = FindViewById<TimeEditText>(Resource.Id.EditTextView_EditTime) ?? throw new Exception("Could not find TimeEditTextView");
            var imageView = FindViewById<View>(Resource.Id.EditTextView_ImageView);
            // The returned subscription is kept in clickSubscription so that Dispose can detach
            // the click handler.
            clickSubscription = imageView.WeakSubscribe(nameof(Click), OnInitialClick);
        }

        private void InitialDialogClosed(object sender, DialogClosedEventArgs eventArgs)
        {
            // The handler removes itself first because StartInitialInput adds it again on every
            // click; without this, handlers would pile up and run several times per close.
            if (sender is DialogEditTextBase dateField) dateField.DialogClosed -= InitialDialogClosed;

            if (ViewModel == null) return;

            // Cancelling a picker discards the partial input through ResetUserInputWithoutDialog,
            // while a confirmed choice only ends the selecting state.
            if (eventArgs.dialogWasCanceled)
            {
                ViewModel.IsUserSelecting = false;
                ViewModel.ResetUserInputWithoutDialog();
            }
            else
            {
                ViewModel.IsUserSelecting = false;
            }
        }

        public object DataContext { get; set; }

        /// <summary>
        /// Null whenever DataContext is unset or holds another type.
        /// </summary>
        public DateBrickViewModel ViewModel => DataContext as DateBrickViewModel;

        private void StartInitialInput()
        {
            if (ViewModel == null) return;

            var showDateDialog = ViewModel.ShowDateField;
            var showTimeDialog = ViewModel.ShowTimeField;

            if (showTimeDialog && showDateDialog)
            {
                // The current instant is taken from the system clock and converted to the device's
                // default Tzdb zone, so the stored values are local wall-clock date and time.
                var now = ClockExtension.Now(SystemClock.Instance).InZone(DateTimeZoneProviders.Tzdb.GetSystemDefault()).LocalDateTime;
                var (date, time) = now;

                ViewModel.Date = date;
                ViewModel.Time = time;
            }
            else
            {
                // IsUserSelecting stays true until InitialDialogClosed runs for the opened picker.
                ViewModel.IsUserSelecting = true;

                if (showDateDialog)
                {
                    dateEditText.DialogClosed += InitialDialogClosed;
                    dateEditText.ShowPicker();
                }
                else if (showTimeDialog)
                {
                    timeEditText.DialogClosed += InitialDialogClosed;
                    timeEditText.ShowPicker();
                }
            }
        }

        private void OnInitialClick(object sender, EventArgs args)
        {
            StartInitialInput();
        }

        private System.IDisposable clickSubscription;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                clickSubscription?.Dispose();
                clickSubscription = null;
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Passed with a picker's close so InitialDialogClosed can tell a cancel from a confirmed
        /// selection.
        /// </summary>
        public class DialogClosedEventArgs
        {
            /// <summary>
            /// return true if dialog was canceled
            /// </summary>
            public bool dialogWasCanceled { get; init; }
        };
        public delegate void DialogClosedEventHandler(object sender, DialogClosedEventArgs e);
    }
}
