using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Views
{
    /// <summary>
    /// The smap's drawer menu: one SmapMenuLine per page (start, drafts, tasks, pending, sent,
    /// failed, details), bound to the SmapMenuViewModel's open commands and counts. The drawer page
    /// on top marks its own line active. It is not put on the back stack, so Back never removes it.
    /// </summary>
    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.smap_menu_frame,
        false)]
    [Register("gardelor.app.ui.droid.views.SmapMenuFragment")]
    public class SmapMenuFragment : MvxFragment<SmapMenuViewModel>
    {
        private static readonly int[] MenuLineIds =
        {
            Resource.Id.smapMenuStart,
            Resource.Id.smapMenuDetail,
            Resource.Id.smapMenuDrafts,
            Resource.Id.smapMenuPending,
            Resource.Id.smapMenuSent,
            Resource.Id.smapMenuFailed,
            Resource.Id.smapMenuTasks
        };

        /// <summary>
        /// Kept apart from the lines, because a page may mark its entry before this view exists.
        /// </summary>
        private int? activeMenuLineId;

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_SmapNavigation, null);
            MarkActiveMenuLine(view);

            return view;
        }

        public void SetStartPageActive() => SetActiveMenuLine(Resource.Id.smapMenuStart);

        public void SetDetailPageActive() => SetActiveMenuLine(Resource.Id.smapMenuDetail);

        public void SetDraftPageActive() => SetActiveMenuLine(Resource.Id.smapMenuDrafts);

        public void SetPendingPageActive() => SetActiveMenuLine(Resource.Id.smapMenuPending);

        public void SetSentPageActive() => SetActiveMenuLine(Resource.Id.smapMenuSent);

        public void SetFailedPageActive() => SetActiveMenuLine(Resource.Id.smapMenuFailed);

        public void SetTaskPageActive() => SetActiveMenuLine(Resource.Id.smapMenuTasks);

        private void SetActiveMenuLine(int menuLineId)
        {
            activeMenuLineId = menuLineId;

            if (View != null)
            {
                MarkActiveMenuLine(View);
            }
        }

        /// <summary>
        /// Exactly one line is active; all others lose their mark.
        /// </summary>
        private void MarkActiveMenuLine(View view)
        {
            foreach (var menuLineId in MenuLineIds)
            {
                if (view.FindViewById<SmapMenuLine>(menuLineId) is SmapMenuLine menuLine)
                {
                    menuLine.IsActive = menuLineId == activeMenuLineId;
                }
            }
        }
    }
}
