/*
 * Draws a divider drawable across each visible row of a RecyclerView, spanning the list width
 * inside its horizontal padding. It draws in OnDrawOver, after the rows, so the divider lies on
 * top of row content at the bottom of each row's margin area.
 */
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace GardeLor.App.UI.Droid.Helper
{
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Android.Graphics.Drawables.Drawable divider;

        public DividerItemDecoration(Android.Content.Context context, int resId)
        {
            divider = ContextCompat.GetDrawable(context, resId);
        }

      
        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;
            var childCount = parent.ChildCount;

            for (var i = 0; i < childCount; i++)
            {
                var child = parent.GetChildAt(i);
                if (child == null) continue;

                var parentParams = (RecyclerView.LayoutParams) child.LayoutParameters;

                // The divider's bottom edge sits at the row's bottom plus its bottom margin.
                // Example: bottom 200, margin 2, divider height 1 gives top 201 and bottom 202.
                var dividerTop = child.Bottom + (parentParams?.BottomMargin ?? 0) - divider.IntrinsicHeight;
                var dividerBottom = dividerTop + divider.IntrinsicHeight;

                divider.SetBounds(left, dividerTop, right, dividerBottom);
                divider.Draw(c);
            }
        }
    }
}
