/*
 * A TextView that, after normal measuring, shrinks its width to the widest laid-out line plus
 * compound padding, so wrapped text does not keep the full width it was offered. It never grows
 * beyond the width from the base measurement, and it leaves the height unchanged.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using Math = System.Math;

namespace GardeLor.App.UI.Droid.Controls
{
    /// <summary>
    /// TextView, das durch AtMostMeasureSpec weniger Platz verwendet wenn moeglich.
    /// </summary>
    /// <seealso cref="Android.Widget.TextView" />
    [Register("gardelor.app.ui.droid.controls.WrapWidthTextView")]
    public class WrapWidthTextView : TextView
    {
        #region Constructors

        protected WrapWidthTextView (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public WrapWidthTextView(Context context)
            : base(context)
        {
        }

        public WrapWidthTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public WrapWidthTextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public WrapWidthTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        #endregion

        #region Methods

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Base measuring runs first so Layout reflects the wrapping for the offered width.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Without a Layout the base measurement stands.
            if (Layout == null)
            {
                return;
            }

            var width = (int)Math.Ceiling(getMaxLineWidth(Layout)) + CompoundPaddingLeft + CompoundPaddingRight;

            // Taking the minimum keeps the view within the base width; with a base width of 300
            // the example above yields 197.
            SetMeasuredDimension(Math.Min(width, MeasuredWidth), MeasuredHeight);
        }

        /// <summary>
        /// Scans every line for the largest width and returns 0 when the layout has no lines.
        /// </summary>
        private float getMaxLineWidth(Layout layout)
        {
            var maxWidth = 0f;
            var lineCount = layout.LineCount;
            for (var i = 0; i < lineCount; i++)
            {
                if (layout.GetLineWidth(i) > maxWidth)
                {
                    maxWidth = layout.GetLineWidth(i);
                }
            }
            return maxWidth;
        }

        #endregion
    }
}
