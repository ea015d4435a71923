/*
 * A CoordinatorLayout scrolling behavior that resizes the scrolling child each time the
 * AppBarLayout it depends on changes. The child is sized to fill only the space below the app bar,
 * and the standard app bar scrolling logic then runs.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.AppBar;
using Java.Lang;

namespace GardeLor.App.UI.Droid.Helper
{
    [Register("gardelor.app.ui.droid.helper.SizeLimitingScrollBehavior")]
    public class SizeLimitingScrollBehavior : AppBarLayout.ScrollingViewBehavior
    {
        public SizeLimitingScrollBehavior()
        {
        }

        public SizeLimitingScrollBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SizeLimitingScrollBehavior(IntPtr context, JniHandleOwnership attrs) : base(context, attrs)
        {
        }

        public override bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
        {
            var view = (View) child;
            if (dependency is AppBarLayout && view.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams)
            {
                // Example: a parent 2000 px high with the app bar bottom at 300 gives the child a
                // height of 1700.
                layoutParams.Height = parent.Height - dependency.Bottom;
                view.LayoutParameters = layoutParams;
            }

            return base.OnDependentViewChanged(parent, child, dependency);
        }
    }
}
