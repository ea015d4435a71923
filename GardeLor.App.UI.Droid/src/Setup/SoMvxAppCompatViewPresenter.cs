/*
 * Routes MvvmCross presentation hints for the Android app. A close-smap hint shows the smap list
 * view model. A pop hint unwinds the current SmapActivity's fragment back stack to the fragment
 * registered for a given view model. A close-data-select hint pops data-set detail and search
 * fragments off the top. Both fragment paths resolve the top activity from the IoC container and
 * pop with PopBackStackImmediate, so each pop takes effect before the loop condition is checked
 * again, and any other hint falls through to the base presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Runtime;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Shared;
using GardeLor.App.UI.Droid.Views;

namespace GardeLor.App.UI.Droid.Setup
{
    public class SoMvxAppCompatViewPresenter : MvxAndroidViewPresenter
    {
        public SoMvxAppCompatViewPresenter(IEnumerable<Assembly> AndroidViewAssemblies) : base(AndroidViewAssemblies)
        {
        }

        public override Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            // Hints are tested in order, and the close-smap hint is answered by showing the list
            // view model rather than by closing anything.
            if (hint is Core.Shared.MvxPresentationHint.CloseSmapPresentationHint)
            {
                var request = MvxViewModelRequest.GetDefaultRequest(typeof(ListOfSmapsViewModel));
                return Show(request);
            }

            MvxPopPresentationHint popPresentationHint = hint as MvxPopPresentationHint;

            if (popPresentationHint != null)
            {
                return PopViewsTo(popPresentationHint);
            }

            if (hint is Core.Runtime.MvxPresentationHint.CloseDataSelectDetailWithSearchPresentationHint)
            {
                return CloseDataSetActivities();
            }

            return base.ChangePresentation(hint);
        }

        /// <summary>
        /// Throws NotSupportedException when the top activity is not a SmapActivity, returns false
        /// when no back stack entry matches, and returns true once the target is on top. Example:
        /// with five entries and the target at index 2, entries 4 and 3 are popped, leaving three
        /// entries with the target last.
        /// </summary>
        private Task<bool> PopViewsTo(MvxPopPresentationHint popPresentationHint)
        {
            var mvxCurrentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var currentFragmentActivity = (FragmentActivity)(mvxCurrentActivity.Activity as SmapActivity);
            if (currentFragmentActivity == null)
            {
                throw new NotSupportedException();
            }

            var viewModelType = popPresentationHint.ViewModelToPopTo;
            // A missing ViewsContainer gives a null view type, which the position lookup turns
            // into a null position and thus a false result.
            var viewType = ViewsContainer?.GetViewType(viewModelType);

            var fragmentManager = currentFragmentActivity.SupportFragmentManager;
            var targetFragmentPosition = GetPositionOfStartFragment(fragmentManager, viewType);

            if (targetFragmentPosition == null)
            {
                return Task.FromResult(false);
            }

            if (targetFragmentPosition.Value == fragmentManager.BackStackEntryCount - 1)
            {
                return Task.FromResult(true);
            }

            while (targetFragmentPosition.Value < fragmentManager.BackStackEntryCount - 1)
            {
                fragmentManager.PopBackStackImmediate();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Compares back stack entry names with the Name of the view type's RegisterAttribute, so a
        /// fragment is found only if it was added to the back stack under that name. Because the
        /// descending loop keeps overwriting the result, the lowest matching index, the oldest
        /// entry, wins.
        /// </summary>
        private static int? GetPositionOfStartFragment(FragmentManager fragmentManager, Type viewType)
        {
            int? targetFragmentPosition = null;

            if (viewType == null) return null;

            var activityAttribute = viewType.GetCustomAttributes(typeof(RegisterAttribute), true).FirstOrDefault() as RegisterAttribute;

            if (activityAttribute == null)
            {
                return null;
            }

            for (var i = fragmentManager.BackStackEntryCount - 1; i >= 0; i--)
            {
                if (fragmentManager.GetBackStackEntryAt(i).Name == activityAttribute.Name)
                {
                    targetFragmentPosition = i;
                }
            }

            return targetFragmentPosition;
        }

        private static Task<bool> CloseDataSetActivities()
        {
            var mvxCurrentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            var currentFragmentActivity = mvxCurrentActivity.Activity as SmapActivity;
            if (currentFragmentActivity == null)
            {
                // Having no SmapActivity on top still counts as a successful presentation change.
                return Task.FromResult(true);
            }

            var fragmentManager = currentFragmentActivity.SupportFragmentManager;

            // Pops until the last fragment in the manager is neither a detail nor a search
            // fragment, so nested detail and search screens are all closed by a single hint.
            while (fragmentManager.Fragments.Last().GetType() == typeof(DataSetBrickDetailFragment) ||
                      fragmentManager.Fragments.Last().GetType() == typeof(DataSetBrickSearchFragment))
            {
                fragmentManager.PopBackStackImmediate();
            }

            return Task.FromResult(true);
        }
    }
}
