/*
 * Turns a view into a raised card or back into a flat item, based on a nullable boolean. On true
 * it adds a default background if the view has none, sets side padding and elevation, and uses
 * markers in the view's Tag to adjust the right side. On false it removes the padding and
 * elevation, and it drops only the background this binding added. The Tag is the only state kept
 * between calls, so the false branch relies on the marker the true branch wrote.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Binding.Target;
using Java.Lang;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class GroupElevationBinding : MvxAndroidTargetBinding<View, bool?>
    {
        /// <summary>
        /// Marker appended to the Tag when this binding supplies the background, so that later it
        /// removes only that background and not one set in the layout.
        /// </summary>
        private const string backgroundTag = "|BackgroundSet";
        public GroupElevationBinding(View target) : base(target)
        {
        }

        protected override void SetValueImpl(View target, bool? value)
        {
            // A null value leaves the view exactly as it is.
            if (value == null)
            {
                return;
            }

            float screenDensity;

            if ((bool)value)
            {
                if (target.Background == null)
                {
                    int backgroundColor = ContextCompat.GetColor(target.Context, Resource.Color.primary_foreground);
                    target.Background = new ColorDrawable(new Color(backgroundColor));
                    // The Tag keeps its previous text with the marker appended. A null Tag simply
                    // becomes the marker.
                    target.Tag = new Java.Lang.String(target.Tag + backgroundTag);
                }

                screenDensity = target.Resources?.DisplayMetrics?.Density ?? 1;
                // Example: density 2.0 gives 32 pixels of left and right padding.
                int side = (int)(16 * screenDensity);
                int rightSide = side;
                var dateRightPadding = target.Tag;

                // A Tag containing "dateRightPadding" narrows the right padding to 4 dp and sets a
                // 20 dp right margin. At density 2.0 that is 8 pixels of padding and a 40 pixel
                // margin.
                if (dateRightPadding != null && dateRightPadding.ToString().Contains("dateRightPadding"))
                {
                    rightSide = (int)(4 * screenDensity);
                    if (target.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
                    {
                        marginLayoutParams.RightMargin = (int)(20 * target.Resources?.DisplayMetrics?.Density ?? 0);
                    }
                }

                target.SetPadding(side, target.PaddingTop, rightSide, target.PaddingBottom);
                // Falls back to 3 when the context or resources are missing.
                target.Elevation = target.Context?.Resources?.GetDimension(Resource.Dimension.card_elevation) ?? 3;

            }
            else
            {
                // Top and bottom padding are kept. Only the sides are reset to zero.
                target.SetPadding(0, target.PaddingTop, 0, target.PaddingBottom);
                target.Elevation = 0;
                string tag = target.Tag?.ToString();
                if (tag == null) return;
                if (tag.Contains(backgroundTag))
                {
                    target.Background = null;
                }

                if (tag.Contains("dateRightPadding"))
                {
                    if (target.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
                    {
                        // Views marked "dateRightPadding" get an 8 dp right margin here, which
                        // replaces the 20 dp margin set on the raised side.
                        marginLayoutParams.RightMargin = (int)(8 * target.Resources?.DisplayMetrics?.Density ?? 0);
                    }
                }
            }
        }
    }
}
