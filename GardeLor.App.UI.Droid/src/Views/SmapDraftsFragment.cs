/*
 * Drafts page fragment placed in the host's content frame and added to the back stack. It inflates
 * frg_drafts_smap through the base drawer fragment and marks the drafts entry as active in the
 * menu fragment.
 */
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Runtime.ViewModel.RecordEntry;

namespace GardeLor.App.UI.Droid.Views
{
    [MvxFragmentPresentation(
            typeof(SmapHostViewModel),
            Resource.Id.smap_content_frame,
            true)]
    [Register("gardelor.app.ui.droid.views.SmapDraftsFragment")]
    public class SmapDraftsFragment : BaseDrawerFragment<SmapDraftsViewModel>
    {
        protected override int FragmentId => Resource.Layout.frg_drafts_smap;

        public override void SetActiveMenuEntry(SmapMenuFragment smapMenuFragment) => smapMenuFragment.SetDraftPageActive();
    }
}
