/*
 * Base fragment for showing one image of a brick module with a photo view, on screens without the
 * navigation drawer. It turns on the toolbar's up arrow, and tapping navigation closes the view
 * model's view. The actions menu appears only for user images; its draw and reset items run the
 * view model's commands.
 */
using Android.Runtime;
using Android.Views;

using MvvmCross;
using MvvmCross.Platforms.Android.Core;

using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Services.BrickModules;

namespace GardeLor.App.UI.Droid.Views
{
    public abstract class AbstractImageDetailFragment<T, U> : BaseNoDrawerFragment<T>, View.IOnClickListener
        where T : AbstractImageDetailViewModel<U>
        where U : class, IBrickModuleWithPhotoView
    {
        protected override int FragmentId => Resource.Layout.image_detail_view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Makes sure the MvvmCross setup has run before base.OnCreateView inflates and binds
            // the layout.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(Activity.ApplicationContext).EnsureInitialized();

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);

            // The fragment is its own navigation listener, so the up arrow ends in OnClick and
            // CloseView.
            Toolbar?.SetNavigationOnClickListener(this);

            HasOptionsMenu = true;
            return view;
        }

        public void OnClick(View v)
        {
           ViewModel?.CloseView();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // The menu is added only when IsUserImage is exactly true; a null view model or a
            // false flag leaves just the base menu.
            if (ViewModel?.IsUserImage != true)
            {
                return;
            }

            inflater.Inflate(Resource.Menu.user_image_detail_actions, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_draw:
                    // The async command is started but not awaited, so the item counts as handled
                    // right away.
                    ViewModel?.OpenPhotoDrawingViewCommand.ExecuteAsync();
                    return true;
                case Resource.Id.action_reset:
                    ViewModel?.ResetBrickCommand.Execute();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
