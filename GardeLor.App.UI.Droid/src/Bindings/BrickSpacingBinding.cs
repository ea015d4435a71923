/*
 * Sets a view's height from a bound spacing value given in density-independent pixels, turning it
 * into physical pixels for the current screen.
 */
using System;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class BrickSpacingBinding : MvxAndroidTargetBinding
    {
        public BrickSpacingBinding(View target) : base(target)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            // Returns without change when the target is not a view, the value is not an int, or
            // the view has no layout parameters to edit.
            if (!(target is View view) || !(value is int spacing) || view.LayoutParameters == null)
            {
                return;
            }
            DisplayMetrics metrics = view.Resources?.DisplayMetrics;
            // Example: spacing 8 at density 2.0 gives 16 pixels; the fraction is cut off by the
            // int cast.
            int finalValue = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, spacing, metrics);
            view.LayoutParameters.Height = finalValue;
        }

    }
}
