/*
 * Provides the common base for MvvmCross fragments. Subclasses name a layout through FragmentId;
 * OnCreateView inflates it with bindings and makes any toolbar it contains the host activity's
 * support action bar; OnBackPressed is a hook whose default does not consume the press. The
 * generic variant exposes the view model typed as TViewModel.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.UI.Droid.Extensions;
using static Android.Views.View;
using Xamarin.Essentials;
using Acr.UserDialogs;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace GardeLor.App.UI.Droid.Views
{
    public abstract class BaseFragment : MvxFragment
    {
        protected abstract int FragmentId { get; }

        protected Toolbar Toolbar;

        protected AppCompatActivity CompatActivity => Activity as AppCompatActivity;

        protected BaseFragment()
        {
            // Keeps the fragment instance across configuration changes such as rotation.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflates with binding support and no parent view, so the layout's views are bound to
            // the view model.
            View view = this.BindingInflate(FragmentId, null);

            Toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            // Layouts without a toolbar leave the activity's current action bar in place.
            if(Toolbar != null)
            {
                CompatActivity?.SetSupportActionBar(Toolbar);
            }

            return view;
        }

        public virtual bool OnBackPressed()
        {
            return false;
        }

    }
    public abstract class BaseFragment<TViewModel> : BaseFragment
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Yields null when the view model is missing or of another type.
        /// </summary>
        protected TViewModel ViewModel => base.ViewModel as TViewModel;
    }
}
