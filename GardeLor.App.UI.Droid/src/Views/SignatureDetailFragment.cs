/*
 * Image detail screen for signature bricks, shown in the SmapHost content frame and added to the
 * back stack, with its own layout and menu.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;

using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Services.BrickModules;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.content_frame,
        addToBackStack: true)]
    public class SignatureDetailFragment : AbstractImageDetailFragment<SignatureDetailViewModel, SignatureBrickModule>
    {
        protected override int FragmentId => Resource.Layout.signature_detail_view;

        /// <summary>
        /// Replaces the base menu logic without calling it, so the signature actions are inflated
        /// whatever IsUserImage is.
        /// </summary>
        public override void OnCreateOptionsMenu(Android.Views.IMenu menu, Android.Views.MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.signature_detail_actions, menu);
        }
    }
}
