/*
 * Lets a swipe-refresh layout grow to the height of its content. After the normal measure pass,
 * OnMeasure picks the first child that is not an ImageView, measures it with the same specs, and
 * raises the layout's height when that child is taller. The picked child is kept in mainChild.
 * CanChildScrollUp uses that child, so it only recognises a ScrollView once a measure pass has
 * run.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.DroidX;

namespace GardeLor.App.UI.Droid.Controls
{
    [Register("gardelor.app.ui.droid.controls.ExpandingSwipeRefreshLayout")]
    public class ExpandingSwipeRefreshLayout : MvxSwipeRefreshLayout
    {
        private View mainChild;

        public ExpandingSwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ExpandingSwipeRefreshLayout(Context context) : base(context)
        {
        }

        public ExpandingSwipeRefreshLayout(Context context, IAttributeSet attributes) : base(context, attributes)
        {
        }

        public override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            mainChild = null;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (!(child is ImageView))
                {
                    mainChild = child;
                    break;
                }
            }

            if (mainChild == null)
                return;
            mainChild.Measure(widthMeasureSpec, heightMeasureSpec);
            // Only the height grows; the width from the base pass is kept.
            if (MeasuredHeight < mainChild.MeasuredHeight)
            {
                SetMeasuredDimension(MeasuredWidth, mainChild.MeasuredHeight);
            }
        }

        public override bool CanChildScrollUp()
        {
            if (mainChild is ScrollView scrollView)
            {
                return scrollView.ScrollY != 0;
            }

            return base.CanChildScrollUp();
        }
    }
}
