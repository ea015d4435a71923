/*
 * Presents task submission as a full-screen dialog fragment whose toolbar becomes the activity's
 * support action bar. The action bar carries a close icon and a submit menu action. The view model
 * drives whether submission is allowed. A CanSubmit property change invalidates the options menu.
 * OnPrepareOptionsMenu then enables or disables the submit item from CanSubmit, and selecting that
 * item runs SubmitCommand. HasOptionsMenu must be set for these menu callbacks to run at all. The
 * close icon dismisses the dialog through OnClick.
 */
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;
using IMvxLayoutInflaterHolder = MvvmCross.Platforms.Android.Binding.Views.IMvxLayoutInflaterHolder;
using LayoutInflater = Android.Views.LayoutInflater;

namespace GardeLor.App.UI.Droid.Views
{
    using Android.OS;
    using Android.Views;
    using Resource = global::GardeLor.App.UI.Droid.Resource;

    [MvxDialogFragmentPresentation]
    public class SmapTaskSubmissionFragment : MvxDialogFragment<TaskSubmissionViewModel>, View.IOnClickListener, IMvxLayoutInflaterHolder
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The style is applied in OnCreate because it has to be in place before the dialog is
            // built.
            SetStyle((int)global::Android.App.DialogFragmentStyle.Normal, Resource.Style.FullScreenDialog);
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.task_submission_view, null, false);

            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                // The toolbar is installed as the action bar only when the host is an
                // AppCompatActivity. Otherwise it gets neither the close indicator nor the click
                // listener.
                if (Activity is AppCompatActivity activity)
                {
                    activity.SetSupportActionBar(toolbar);
                    activity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
                    activity.SupportActionBar?.SetDisplayShowHomeEnabled(true);
                    activity.SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.ic_close);
                    toolbar.SetNavigationOnClickListener(this);
                }
            }

            // Without this flag, the options-menu callbacks below are never called for this
            // fragment.
            HasOptionsMenu = true;
            return view;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Only CanSubmit changes matter here. Invalidating the menu makes Android call
            // OnPrepareOptionsMenu again, so the submit item follows the current value.
            ViewModel.PropertyChanged += (_, args) =>
            {
                if (args?.PropertyName != nameof(TaskSubmissionViewModel.CanSubmit))
                    return;

                Activity?.InvalidateOptionsMenu();
            };
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is cleared first so that the toolbar, now serving as the activity's action
            // bar, shows only the submission actions.
            menu.Clear();
            inflater.Inflate(Resource.Menu.task_submission_options, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // A missing submit item is tolerated. Otherwise it is enabled exactly when the view
            // model reports that submission is possible.
            menu.FindItem(Resource.Id.submitTaskAction)
                ?.SetEnabled(ViewModel.CanSubmit);
        } 

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning false for any other item leaves it to be handled elsewhere.
            if (item.ItemId != Resource.Id.submitTaskAction)
                return false;

            ViewModel.SubmitCommand.Execute();
            return true;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Stretching the window in OnStart, once it exists, makes the dialog cover the full
            // screen.
            Dialog?.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
        }

        public void OnClick(View? v)
        {
            Dismiss();
        }
    }
}
