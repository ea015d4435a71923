/*
 * A concrete brick-list fragment for a subpage group brick's detail, shown in smapHost and added
 * to the back stack. It finds the brick waiting for a restored result among the view model's
 * bricks. It ties the view model's Loaded event to HandleValuesForKilledServices.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Linq;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.SubpageGroupBrick;
using GardeLor.App.UI.Droid.Helper;
using View = Android.Views.View;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.smapHost,
        AddToBackStack = true)]
    public class SubpageGroupBrickDetailFragment : AbstractBrickListPresenterFragment<SubpageGroupBrickDetailViewModel>
    {
        protected override int FragmentId => Resource.Layout.SubpageGroupBrickDetailFragment;

        /// <summary>
        /// SingleOrDefault gives null when no brick or Bricks list exists, and throws when two
        /// bricks share the id. A null id matches bricks whose id is null.
        /// </summary>
        protected override IIdentifiedBrickViewModel? GetBrickViewModel()
        {
            return ViewModel?.Bricks?.OfType<IIdentifiedBrickViewModel>().SingleOrDefault(b => b.BrickId == brickIdThatChangedContext);
        }

        /// <summary>
        /// With no view model yet, nothing is registered and the stashed result stays unapplied.
        /// </summary>
        protected override void RegisterForHandlingResultWhenViewModelLoaded()
        {
            if (ViewModel != null)
            {
                ViewModel.Loaded += HandleValuesForKilledServices;
            }
        }

        protected override void UnRegisterForHandlingResultWhenViewModelLoaded()
        {
            if (ViewModel != null)
            {
                ViewModel.Loaded -= HandleValuesForKilledServices;
            }
        }
    }
}
