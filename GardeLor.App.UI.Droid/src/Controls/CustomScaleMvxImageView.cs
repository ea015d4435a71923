/*
 * An image view that, while in Matrix scale mode, builds its own image matrix on every layout so
 * that a centered part of the drawable fills the padded view area, enlarged at most three times.
 * Every constructor runs Setup, so a new instance starts in Matrix mode. Setting ShowCompleteImage
 * to true switches to FitCenter, and from then on the matrix code skips itself and the platform
 * scales the whole image. Turning the property off restores Matrix mode, and the next layout
 * computes the crop again.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using FFImageLoading.Cross;

namespace GardeLor.App.UI.Droid.Controls
{
    public class CustomScaleMvxImageView : MvxCachedImageView
    {
        /// <summary>
        /// True exactly when the scale type is FitCenter, so any other scale type reads as false.
        /// </summary>
        public bool ShowCompleteImage
        {
            get
            {
                return this.GetScaleType() == ScaleType.FitCenter;
            }

            set
            {
                // Only writes the scale type on a real change, so setting the current value again
                // does nothing.
                if (value != this.ShowCompleteImage)
                {
                    this.SetScaleType(value ? ScaleType.FitCenter : ScaleType.Matrix);
                }
            }
        }

        public CustomScaleMvxImageView(Context context)
            : base(context)
        {
            this.Setup();
        }

        public CustomScaleMvxImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Setup();
        }

        public CustomScaleMvxImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.Setup();
        }

        private void Setup()
        {
            this.SetScaleType(ScaleType.Matrix);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Runs on each layout pass, so the crop follows changes in size or padding.
            this.CalculateImageMatrixIfNeeded();
            base.OnLayout(changed, left, top, right, bottom);
        }

        private void CalculateImageMatrixIfNeeded()
        {
            // In any other scale type the platform computes the matrix, so nothing here may
            // override it.
            if (this.GetScaleType() != ScaleType.Matrix)
            {
                return;
            }

            var imageMatrix = this.ImageMatrix;

            if (imageMatrix == null || this.Drawable == null)
            {
                return;
            }

            int viewWidth = this.Width - this.PaddingLeft - this.PaddingRight;
            int viewHeight = this.Height - this.PaddingTop - this.PaddingBottom;
            int drawableWidth = this.Drawable.IntrinsicWidth;
            int drawableHeight = this.Drawable.IntrinsicHeight;

            Single scaleFactor;
            // Compares the two aspect ratios by cross-multiplying, with no division. Example: with
            // a drawable of 200x200 and a view of 300x600, 200*600 = 120000 is more than 200*300 =
            // 60000, so the drawable is relatively wider and is scaled to the view height: 600/200
            // = 3.
            if (drawableWidth * viewHeight > drawableHeight * viewWidth)
            {
                scaleFactor = (Single)viewHeight / (Single)drawableHeight;
            }
            else
            {
                // Try for a scale based on width instead:
                scaleFactor = (Single)viewWidth / (Single)drawableWidth;
            }

            // Caps the enlargement. Example: a 100x100 drawable in a 900x900 view would need 9 but
            // gets 3, so the source rectangle below reaches beyond the drawable and the image is
            // shown at 3x, centered, with empty borders.
            if (scaleFactor > 3)
            {
                scaleFactor = 3;
            }

            // The view size expressed in drawable pixels. With the 300x600 view at scale 3 this
            // gives 100x200.
            Single scaledViewWidth = viewWidth / scaleFactor;
            Single scaledViewHeight = viewHeight / scaleFactor;


            // Half the surplus on each side keeps the crop centered. With a 200-pixel-wide
            // drawable and a 100-pixel window, dx = 50, so source (50,0,150,200) maps onto
            // (0,0,300,600). When the window is larger than the drawable, the offsets go negative.
            var dx = 0.5F * (drawableWidth - scaledViewWidth);
            var dy = 0.5F * (drawableHeight - scaledViewHeight);

            var srcRect = new RectF(dx, dy, dx + scaledViewWidth, dy + scaledViewHeight);
            var dstRect = new RectF(0, 0, viewWidth, viewHeight);
            imageMatrix.SetRectToRect(srcRect, dstRect, Matrix.ScaleToFit.Fill);

            // Assigns the updated matrix back so the view uses it.
            this.ImageMatrix = imageMatrix;
        }
    }
}
