/*
 * A Material checkbox that draws its button drawable itself. It keeps a reference to the drawable,
 * draws the base control clipped to skip the button strip on the left, and then places the button
 * on the left or the right according to layout direction. On multi-line text the button is moved
 * down. Toggle sets a flag around the base call, so only changes of Checked made in code jump the
 * drawable to its final state.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Google.Android.Material.CheckBox;
using AUtil = Android.Util;

namespace GardeLor.App.UI.Droid.Controls
{
    public class SpecialPositionCheckBox : MaterialCheckBox
    {
        private Drawable buttonDrawable;
        /// <summary>
        /// True only during Toggle. It lets the Checked setter tell a user tap from a change made
        /// in code.
        /// </summary>
        private bool isUserToggle;

        public SpecialPositionCheckBox(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
        {
        }

        public SpecialPositionCheckBox(Context context) : this(context, null)
        {
        }

        public SpecialPositionCheckBox(Context context, IAttributeSet attrs)
                : this(context, attrs, 0)
        {
        }

        public SpecialPositionCheckBox(Context context, IAttributeSet attrs = null, int defStyleAttr = 0)
                : base(context, attrs, defStyleAttr)
        {
        }

        public override bool Checked
        {
            get => base.Checked;
            set
            {
                base.Checked = value;
                if (!isUserToggle)
                {
                    // A change made in code skips the state animation of the drawable.
                    this.JumpDrawablesToCurrentState();
                }
            }
        }

        public override void SetButtonDrawable(Drawable d)
        {
            // The reference is kept so that OnDraw can position and draw the drawable itself.
            this.buttonDrawable = d;
            base.SetButtonDrawable(d);
        }

        public override void Toggle()
        {
            this.isUserToggle = true;
            base.Toggle();
            this.isUserToggle = false;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (this.buttonDrawable == null)
            {
                // Without a stored drawable, the base control draws everything as usual.
                base.OnDraw(canvas);
                return;
            }

            if (canvas == null)
            {
                return;
            }

            canvas.Save();

            int buttonWidth = this.buttonDrawable.IntrinsicWidth;
            int buttonHeight = this.buttonDrawable.IntrinsicHeight;

            // With multiple lines, the button's top sits at the line height minus half the button
            // height. For example, a line height of 40 and a button height of 24 give a top of 28.
            int buttonTop = this.LineCount == 1 ? 0 : (this.LineHeight - buttonHeight / 2);
            int buttonBottom = buttonTop + buttonHeight;

            var buttonLeft = this.LayoutDirection == LayoutDirection.Rtl ? Width - buttonWidth : 0;
            var buttonRight = this.LayoutDirection == LayoutDirection.Rtl ? Width : buttonWidth;

            // The base drawing is clipped to exclude a strip as wide as the button on the left,
            // and the clip is undone by Restore.
            canvas.ClipRect(buttonWidth, 0, Width, Height);
            base.OnDraw(canvas);
            canvas.Restore();

            this.buttonDrawable.SetBounds(buttonLeft, buttonTop, buttonRight, buttonBottom);
            // Moves the ripple hotspot of the background onto the button's new bounds.
            this.Background?.SetHotspotBounds(buttonLeft, buttonTop, buttonRight, buttonBottom);

            if (this.ScrollX == 0 && this.ScrollY == 0)
            {
                this.buttonDrawable.Draw(canvas);
            }
            else
            {
                // The canvas is shifted by the scroll offset while drawing the button and shifted
                // back afterwards.
                canvas.Translate(this.ScrollX, this.ScrollY);
                this.buttonDrawable.Draw(canvas);
                canvas.Translate(-this.ScrollX, -this.ScrollY);
            }
        }
    }
}
