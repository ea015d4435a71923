/*
 * Holds the time-set listener, the starting time and a cancel callback for a time picker dialog
 * fragment. When it is recreated with saved state it dismisses itself. The cancel callback runs
 * both on pause and on cancel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Views.Fragments;
using NodaTime;
using System;

namespace GardeLor.App.UI.Droid.Controls
{
    public class TimePickerFragment : MvxDialogFragment
    {
        private readonly TimePickerDialog.IOnTimeSetListener listener;
        private readonly LocalTime currentTime;
        private readonly Action cancelAction;

        public TimePickerFragment(TimePickerDialog.IOnTimeSetListener listener, LocalTime currentTime, Action cancelAction)
        {
            this.listener = listener;
            this.currentTime = currentTime;
            this.cancelAction = cancelAction;
        }

        public TimePickerFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A restored fragment is built through the parameterless constructor with no listener
            // or callback, so it is dismissed rather than shown.
            if (savedInstanceState == null || savedInstanceState.IsEmpty)
                return;
            DismissAllowingStateLoss();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pausing also counts as closing, so cancelAction can run after a cancel has already
            // invoked it.
            cancelAction?.Invoke();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            cancelAction?.Invoke();
        }
    }
}
