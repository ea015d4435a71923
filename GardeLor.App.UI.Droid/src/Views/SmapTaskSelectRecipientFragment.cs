/*
 * Presents recipient selection for a task as a full-screen dialog fragment bound to
 * TaskSelectRecipientViewModel. The full-screen style is set in OnCreate. The bound layout is
 * inflated in OnCreateView, with a close icon on the toolbar and a divider decoration on the
 * recipient list. The window is stretched to match its parent in OnStart. Tapping the close icon
 * calls OnClick, which dismisses the dialog.
 */
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;
using GardeLor.App.UI.Droid.Helper;
using IMvxLayoutInflaterHolder = MvvmCross.Platforms.Android.Binding.Views.IMvxLayoutInflaterHolder;
using LayoutInflater = Android.Views.LayoutInflater;

namespace GardeLor.App.UI.Droid.Views
{
    using Android.OS;
    using Android.Views;
    using global::MvvmCross.DroidX.RecyclerView;
    using Resource = global::GardeLor.App.UI.Droid.Resource;

    [MvxDialogFragmentPresentation]
    public class SmapTaskSelectRecipientFragment : MvxDialogFragment<TaskSelectRecipientViewModel>, View.IOnClickListener, IMvxLayoutInflaterHolder
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The style must be set in OnCreate, before the dialog is created, for the
            // FullScreenDialog theme to take effect.
            SetStyle((int)global::Android.App.DialogFragmentStyle.Normal, Resource.Style.FullScreenDialog);
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // The base view is discarded. The returned view is the bound layout, inflated without
            // a parent and not attached to one.
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.task_select_recipient_view, null, false);
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                // The navigation icon is a close icon, and its clicks go to OnClick.
                toolbar.SetNavigationIcon(Resource.Drawable.ic_close);
                toolbar.SetNavigationOnClickListener(this);
            }

            var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.tasksRecyclerView);
            if (recyclerView != null)
            {
                recyclerView.AddItemDecoration(new DividerItemDecoration(recyclerView.Context, Resource.Drawable.task_recipient_list_item));
            }

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The window exists only once the dialog is started, so the match-parent size is
            // applied here to make it fill the screen.
            Dialog?.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
        }

        /// <summary>
        /// The toolbar's close icon is the only view registered with this listener, so every click
        /// closes the dialog.
        /// </summary>
        public void OnClick(View? v)
        {
            Dismiss();
        }
    }
}
