/*
 * Collects every descendant view of type T depth first, in child order, including view groups that
 * are T themselves. The starting view is added only when it is not a view group; a group passed in
 * contributes just its descendants.
 */
using System.Collections.Generic;
using Android.Views;

namespace GardeLor.App.UI.Droid.Helper
{
    internal static class ViewHelperExtensions
    {
        public static List<T> GetViewTreeLeaves<T>(this View parent) where T : View
        {
            var leaves = new List<T>();
            if (!(parent is ViewGroup group))
            {
                if (parent is T parentAsT)
                    leaves.Add(parentAsT);

                return leaves;
            }

            // run through all child views
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is T childAsT)
                    leaves.Add(childAsT);

                if (child is ViewGroup)
                    leaves.AddRange(child.GetViewTreeLeaves<T>());
            }

            return leaves;
        }
    }
}
