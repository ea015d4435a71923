/*
 * Shows the details of an existing record inside the host's top-level container, as a drawer
 * screen without a back-stack entry. It tells the drawer menu to highlight the detail entry.
 */
using Android.Runtime;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;
using GardeLor.App.Core.Runtime.ViewModel;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.topLevelLayout,
        AddToBackStack = false)]
    [Register("gardelor.app.ui.droid.views.SmapDetailFragment")]
    [MvxViewFor(typeof(ExistingSmapDetailsViewModel))]
    public class SmapDetailFragment : BaseDrawerFragment<ExistingSmapDetailsViewModel>
    {
        /// <summary>
        /// The base class inflates this layout as the fragment's content.
        /// </summary>
        protected override int FragmentId => Resource.Layout.existing_record_view;

        /// <summary>
        /// Called by the drawer infrastructure so the menu marks the detail page as the current
        /// one.
        /// </summary>
        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment)
            => smapMenuFragment.SetDetailPageActive();
    }
}
