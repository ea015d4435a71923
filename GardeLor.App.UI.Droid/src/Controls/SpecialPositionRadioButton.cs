/*
 * A radio button that draws its button drawable itself, beside the first line of a multi-line
 * label rather than centred on the whole text. The base class draws the text with the drawable's
 * column clipped away. Programmatic changes of Checked skip the drawable's state animation, while
 * user toggles keep it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace GardeLor.App.UI.Droid.Controls
{
    // https://stackoverflow.com/a/32616329
    public class SpecialPositionRadioButton : Google.Android.Material.RadioButton.MaterialRadioButton
    {
        /// <summary>
        /// Captured in SetButtonDrawable. When it is null, OnDraw leaves all drawing to the base
        /// class.
        /// </summary>
        private Drawable buttonDrawable;
        private bool isUserToggle;

        public SpecialPositionRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SpecialPositionRadioButton(Context context) : this(context, null)
        {
        }

        public SpecialPositionRadioButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SpecialPositionRadioButton(Context context, IAttributeSet attrs = null, int defStyleAttr = 0) : base(context, attrs, defStyleAttr)
        {
        }

        public override void SetButtonDrawable(Drawable d)
        {
            buttonDrawable = d;
            base.SetButtonDrawable(d);
        }

        public override bool Checked
        {
            get => base.Checked;
            set
            {
                base.Checked = value;

                // Toggle sets isUserToggle around its change so that a user tap animates. Any
                // other assignment jumps straight to the final drawable state.
                if (isUserToggle) return;

                this.JumpDrawablesToCurrentState();
            }
        }

        public override void Toggle()
        {
            isUserToggle = true;
            Checked = !Checked;
            isUserToggle = false;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (buttonDrawable == null)
            {
                base.OnDraw(canvas);
                return;
            }

            if (canvas == null) return;

            int drawableHeight = buttonDrawable.IntrinsicHeight;
            int drawableWidth = buttonDrawable.IntrinsicWidth;
            // Single-line text puts the drawable at the top. Otherwise top = LineHeight − half the
            // drawable height + LineSpacingExtra; for example, a 48 px line and a 40 px drawable
            // give 48 − 20 + 0 = 28.
            int drawableTop = LineCount == 1 ? 0 : LineHeight - (drawableHeight / 2) + (int)LineSpacingExtra;
            int drawableBottom = drawableTop + drawableHeight;
            int drawableLeft = LayoutDirection == LayoutDirection.Rtl ? Width - drawableWidth : 0;
            int drawableRight = LayoutDirection == LayoutDirection.Rtl ? Width : drawableWidth;

            canvas.Save();
            // The clip leaves out the first drawableWidth pixels, hiding whatever the base class
            // draws there.
            canvas.ClipRect(drawableWidth, 0, Width, Height);
            base.OnDraw(canvas);
            canvas.Restore();

            buttonDrawable.SetBounds(drawableLeft, drawableTop, drawableRight, drawableBottom);
            // Touch ripples are centred on the drawable's bounds.
            Background?.SetHotspotBounds(drawableLeft, drawableTop, drawableRight, drawableBottom);

            // When the view is scrolled, the canvas is shifted by the scroll offset for the draw
            // and shifted back afterwards.
            if (ScrollX == 0 && ScrollY == 0) {

                buttonDrawable.Draw(canvas);
            }
            else {

                canvas.Translate(ScrollX, ScrollY);
                buttonDrawable.Draw(canvas);
                canvas.Translate(-ScrollX, -ScrollY);
            }
        }
    }
}
