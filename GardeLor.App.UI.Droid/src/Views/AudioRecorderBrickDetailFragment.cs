/*
 * Shows the audio recorder brick as a full-screen fragment in the SmapHostViewModel content frame
 * and mirrors AudioRecorderViewModel state in two bars: a record bar filling toward
 * MaximumDuration, and a seek bar over the recorded Duration whose thumb follows CurrentPosition.
 * Both bars count milliseconds: view model durations are divided by TicksToProgressFactor, and a
 * user drag is multiplied back into CurrentPosition. Subscriptions made in OnViewModelSet refresh
 * the bars, toggle the remove item with ShowPlayView and keep the screen on while playing or
 * recording. Leaving by up, back or pause stops or pauses audio, and an active recording needs
 * confirmation in a dialog first.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.UI.Droid.Services;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Debug = System.Diagnostics.Debug;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(typeof(SmapHostViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: PopBackStackImmediateFlag.None)]
    [MvxViewFor(typeof(AudioRecorderViewModel))]
    public class AudioRecorderBrickDetailFragment
        : BaseNoDrawerFragment<AudioRecorderViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Cached in OnPrepareOptionsMenu so ShowPlayView changes can enable or disable it
        /// directly; cleared in OnDestroy.
        /// </summary>
        private IMenuItem removeMenuItem;

        private SeekBar playProgress;
        private ProgressBar recordProgress;
        /// <summary>
        /// Turns 100 ns ticks into bar units of 1 ms: 10,000 ticks make one unit, so 90 s
        /// (900,000,000 ticks) becomes 90,000.
        /// </summary>
        private const int TicksToProgressFactor = 10000;

        protected override int FragmentId
        {
            get { return Resource.Layout.FragmentAudioRecorderBrickDetail; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);
            Toolbar?.SetNavigationOnClickListener(this);

            // The seek bar is required and its absence throws; the record bar below is optional
            // and every use checks it for null.
            playProgress = view.FindViewById<SeekBar>(Resource.Id.playProgress) ??
                    throw new Exception("View Progress not found");
            playProgress.ProgressChanged += PlayProgressOnChanged;
            
            recordProgress = view.FindViewById<ProgressBar>(Resource.Id.recordProgress);

            // Lets the fragment add the remove item to the host activity's options menu.
            HasOptionsMenu = true;

            return view;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel == null)
            {
                return;
            }
            
            // Duration and CurrentPosition share one handler, which uses the property name to
            // decide which bar to refresh.
            ViewModel.WeakSubscribe(() => ViewModel.Duration, UpdateProgressBars);
            ViewModel.WeakSubscribe(() => ViewModel.CurrentPosition, UpdateProgressBars);
            ViewModel.WeakSubscribe(() => ViewModel.ShowPlayView, InvalidateOptionsMenuIfVisible);
            
            // Both flags go to one handler that reads both, so either change recomputes the
            // keep-screen-on state.
            ViewModel.WeakSubscribe(() => ViewModel.IsPlaying, UpdateKeepScreenOn);
            ViewModel.WeakSubscribe(() => ViewModel.IsRecording, UpdateKeepScreenOn);
        }

        private void InvalidateOptionsMenuIfVisible(object o, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only reacts while the host SmapActivity is the top activity.
            if (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.GetType() != typeof(SmapActivity))
            {
                return;
            }

            // Menu state is changed on the UI thread, and the view model is checked again inside
            // the queued action.
            Activity.RunOnUiThread(() =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                bool enabled = ViewModel.ShowPlayView;
                if (removeMenuItem == null || removeMenuItem.IsEnabled == enabled)
                {
                    return;
                }

                removeMenuItem.SetEnabled(enabled);
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            // The bars are otherwise only pushed on property changes, so they are resynced on
            // return; skipped until the view model has a brick module.
            if (ViewModel?.BrickModule == null)
            {
                return;
            }
            
            SetPlayProgress();
            SetRecordProgress();
        }

        private void UpdateKeepScreenOn(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            
            // The flag stays set while either playing or recording and is cleared only when both
            // have stopped.
            if (ViewModel.IsPlaying || ViewModel.IsRecording)
            {
                Activity.Window?.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            else
            {
                Activity.Window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        private void PlayProgressOnChanged(object sender, SeekBar.ProgressChangedEventArgs progressChangedEventArgs)
        {
            // Programmatic updates from SetProgressDependentOnApiLevel also raise ProgressChanged
            // with FromUser false; ignoring them keeps the bar from writing its own value back
            // into CurrentPosition.
            if (ViewModel == null || !progressChangedEventArgs.FromUser)
            {
                return;
            }
            
            // A drag to 1,500 gives 1,500 × 10,000 = 15,000,000 ticks, a position of 1.5 s; the
            // long cast matters because values past 214,748 (about 3.6 minutes) would overflow
            // int.
            ViewModel.CurrentPosition = Duration.FromTicks((long)progressChangedEventArgs.Progress * TicksToProgressFactor);
        }

        private void UpdateProgressBars(object sender, PropertyChangedEventArgs e)
        {
            // An empty property name means all properties changed, so both bars refresh; a
            // Duration change updates the record bar and, through SetRecordProgress, the seek
            // bar's maximum.
            if (e.PropertyName == "Duration" || e.PropertyName == "")
            {
                SetRecordProgress();
            }

            if (e.PropertyName == "CurrentPosition" || e.PropertyName == "")
            {
                SetPlayProgress();
            }
        }

        private void SetPlayProgress()
        {
            if (ViewModel == null || playProgress == null)
            {
                return;
            }
            
            // The seek range follows the recorded Duration, and the thumb follows CurrentPosition.
            playProgress.Max = ConvertTicksToProgress(ViewModel.Duration);
            SetProgressDependentOnApiLevel(playProgress, ConvertTicksToProgress(ViewModel.CurrentPosition));
        }

        private void SetRecordProgress()
        {
            if (ViewModel == null)
            {
                return;
            }

            if (recordProgress != null)
            {
                // The record bar fills toward MaximumDuration as Duration grows; 30 s recorded of
                // a 120 s limit shows 30,000 of 120,000.
                recordProgress.Max = ConvertTicksToProgress(ViewModel.MaximumDuration);
                SetProgressDependentOnApiLevel(recordProgress, ConvertTicksToProgress(ViewModel.Duration));
            }
            
            if (playProgress != null)
            {
                // Kept in step here so the seek range grows with the recording without waiting for
                // a CurrentPosition change.
                playProgress.Max = ConvertTicksToProgress(ViewModel.Duration);
            }
        }
        
        private static int ConvertTicksToProgress(Duration ts)
        {
            // Integer division drops sub-millisecond ticks; the int result holds durations up to
            // about 24.8 days.
            return (int)(ts.BclCompatibleTicks / TicksToProgressFactor);
        }

        private void SetProgressDependentOnApiLevel(ProgressBar progress, int value)
        {
            // SetProgress with an animate flag exists from API level 24; older versions set
            // Progress without animation.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
            {
                progress.SetProgress(value, true);
            }
            else
            {
                progress.Progress = value;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the view model's event bindings once the fragment is destroyed.
            ViewModel?.UnbindEvents();
            removeMenuItem = null;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_remove_recording, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            IMenuItem menuItem = menu.FindItem(Resource.Id.remove);
            if (ViewModel != null && menuItem != null)
            {
                // Remove is enabled only while the play view is shown; the item is cached even
                // when the view model is null.
                menuItem.SetEnabled(ViewModel.ShowPlayView);
            }

            removeMenuItem = menuItem;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.remove)
            {
                // Runs ResetCommand without awaiting it and consumes the click.
                ViewModel?.ResetCommand.ExecuteAsync();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void OnClick(View v)
        {
            // The up button asks for confirmation during a recording: yes stops the recording and
            // closes, no leaves it running.
            if (ViewModel?.IsRecording == true)
            {
                CreateStopRecordingRequestDialog((_, _) =>
                {
                    ViewModel.StopRecordCommand.Execute();
                    ViewModel.CloseView();
                });
                return;
            }

            // When not recording, playback is stopped and the view closes at once.
            ViewModel?.StopPlayCommand.ExecuteAsync();
            ViewModel?.CloseView();
        }

        private void CreateStopRecordingRequestDialog(EventHandler<DialogClickEventArgs> positiveAction)
        {
            // Builds a yes/no Material dialog from string resources; the listener colours both
            // buttons once it is shown.
            AlertDialog.Builder alertBuilder = new MaterialAlertDialogBuilder(Activity);
            alertBuilder.SetPositiveButton(Resources?.GetString(Resource.String.commons_yes), positiveAction);
            alertBuilder.SetNegativeButton(Resources?.GetString(Resource.String.commons_no), (_, _) => { });
            alertBuilder.SetMessage(Resources?.GetString(Resource.String.dialog_audio_recorder_stop_recording_description));
            alertBuilder.SetTitle(Resources?.GetString(Resource.String.dialog_audio_recorder_stop_recording_title));

            AlertDialog dialog = alertBuilder.Create();
            dialog?.SetOnShowListener(new AlertDialogButtonColorOnShowListener(Context));
            dialog?.Show();
        }

        public override bool OnBackPressed()
        {
            // Returning false lets the caller continue with normal back handling; true means the
            // press was consumed here.
            if (ViewModel == null)
            {
                return false;
            }

            // While recording, back is consumed and only the dialog appears; the screen closes
            // only if the user confirms.
            if (ViewModel.IsRecording)
            {
                CreateStopRecordingRequestDialog((_, _) =>
                {
                    ViewModel.StopRecordCommand.ExecuteAsync();
                    ViewModel.CloseView();
                });
                return true;
            }

            // Otherwise playback is stopped and back proceeds normally.
            ViewModel.StopPlayCommand.ExecuteAsync();
            return false;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            Mvx.IoCProvider.Resolve<PermissionService>()
                .OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        public override void OnPause()
        {
            base.OnPause();
            if (ViewModel == null)
            {
                return;
            }

            // Leaving the foreground pauses playback but ends a recording rather than pausing it.
            if (ViewModel.IsPlaying)
            {
                ViewModel.PausePlayCommand.ExecuteAsync();
            }

            if (ViewModel.IsRecording)
            {
                ViewModel.StopRecordCommand.ExecuteAsync();
            }
        }

        /// <summary>
        /// Colours both dialog buttons with gardeLorBlue; this is done in OnShow because an
        /// AlertDialog's buttons are only available once it is shown.
        /// </summary>
        public class AlertDialogButtonColorOnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly Context context;

            public AlertDialogButtonColorOnShowListener(Context context)
            {
                this.context = context;
            }

            public void OnShow(IDialogInterface dialog)
            {
                (dialog as AlertDialog)?.GetButton((int) DialogButtonType.Positive)?.SetTextColor(new Color(
                    ContextCompat.GetColor(context, Resource.Color.gardeLorBlue)));
                (dialog as AlertDialog)?.GetButton((int) DialogButtonType.Negative)?.SetTextColor(new Color(
                    ContextCompat.GetColor(context, Resource.Color.gardeLorBlue)));
            }
        }
    }
}
