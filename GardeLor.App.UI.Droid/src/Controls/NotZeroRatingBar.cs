/*
 * Rating bar that never settles on zero and lets a plain tap on the current rating run
 * ResetRating. User changes are rounded up to whole values, and a zero rating is forced to 1.
 * Touch tracking records the rating at Down and marks a swipe if the rating changes during Move.
 * After Up it posts a check that runs ResetRating only when no swipe happened and the rating is
 * unchanged.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Commands;
using Math = System.Math;

namespace GardeLor.App.UI.Droid.Controls
{
    [Register("gardelor.app.ui.droid.controls.NotZeroRatingBar")]
    public sealed class NotZeroRatingBar : RatingBar
    {
        int currentRating = 0;
        bool wasSwipe = false;

        public NotZeroRatingBar(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
            RatingBarChange += OnRatingBarChange;
            Touch += OnTouch;
            Max = 500;
        }

        public NotZeroRatingBar(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0) { }

        public NotZeroRatingBar(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            RatingBarChange += OnRatingBarChange;
            Touch += OnTouch;
            Max = 500;
        }

        public MvxCommand ResetRating { get; set; }

        private void OnRatingBarChange(object sender, RatingBarChangeEventArgs ratingBarChangeEventArgs)
        {
            if (ratingBarChangeEventArgs.FromUser)
            {
                Rating = NormalizeRating(ratingBarChangeEventArgs.Rating);
            }

            // Applies after programmatic sets too, so a zero from any source becomes 1.
            if (Math.Abs(Rating) < float.Epsilon)
            {
                Rating = 1f;
            }
        }

        /// <summary>
        /// Subtracting 0.1 before the ceiling keeps near-whole values from rounding up: 2.05 gives
        /// 2, 2.5 gives 3, 0.05 gives 0.
        /// </summary>
        private static int NormalizeRating(float rating) => (int) Math.Ceiling(rating - 0.1);

        private void OnTouch(object sender, View.TouchEventArgs touchEventArgs)
        {
            // Left unhandled so the bar still processes the touch and changes its rating.
            touchEventArgs.Handled = false;
            switch (touchEventArgs.Event?.Action)
            {
                case Android.Views.MotionEventActions.Down:
                    currentRating = NormalizeRating(Rating);
                    wasSwipe = false;
                    break;

                case Android.Views.MotionEventActions.Move:
                    if (!wasSwipe && currentRating != NormalizeRating(Rating))
                    {
                        wasSwipe = true;
                    }

                    break;

                case Android.Views.MotionEventActions.Up:
                    Handler handler = new Handler(Looper.MainLooper);
                    Java.Lang.Runnable runnable = new Java.Lang.Runnable(() =>
                    {
                        if (!wasSwipe && currentRating == NormalizeRating(Rating))
                        {
                            ResetRating?.Execute();
                        }
                    });
                    // The zero-delay post runs the check after the current touch event has been
                    // processed, so it sees the rating that the Up produced.
                    handler.PostDelayed(runnable, 0);
                    break;
            }
        }
    }
}
