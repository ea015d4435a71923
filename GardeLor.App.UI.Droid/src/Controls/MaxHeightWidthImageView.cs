/*
 * Measures a cached image at a size reduced by the screen density, then scales the result back up,
 * whenever the layout gives it an at-most width.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// The registered Java name lets layout XML refer to this class.
    /// </summary>
    [Register("gardelor.app.ui.droid.controls.MaxHeightWidthImageView")]
    public class MaxHeightWidthImageView: FFImageLoading.Cross.MvxCachedImageView
    {
        public MaxHeightWidthImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {

        }

        public MaxHeightWidthImageView(Context context)
            : base(context)
        {

        }

        protected MaxHeightWidthImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var widthMode = MeasureSpec.GetMode(widthMeasureSpec);
            var widthSize = MeasureSpec.GetSize(widthMeasureSpec);

            // All other cases use the normal measurement: no drawable yet, an exact or unspecified
            // width, or a width of zero.
            if (Drawable == null || widthMode != MeasureSpecMode.AtMost || widthSize == 0)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            // measure in density-independent size, then scale the result back up
            var pixelDensity = Resources?.DisplayMetrics?.Density ?? 1f;
            var scaledSize = (int)(widthSize / pixelDensity);

            // Example: an at-most width of 1080 px at density 3 gives 360. The base class then
            // measures within 360 by 360, and a 360 by 200 result becomes 1080 by 600. In this
            // path the incoming height spec is ignored, and the height limit equals the scaled
            // width.
            var scaledWidthSpec = MeasureSpec.MakeMeasureSpec(scaledSize, widthMode);
            var scaledHeightSpec = MeasureSpec.MakeMeasureSpec(scaledSize, MeasureSpecMode.AtMost);

            base.OnMeasure(scaledWidthSpec, scaledHeightSpec);
            SetMeasuredDimension((int)(MeasuredWidth * pixelDensity), (int)(MeasuredHeight * pixelDensity));
        }
    }
}
