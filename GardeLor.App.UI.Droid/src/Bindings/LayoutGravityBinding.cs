/*
 * Pushes bound GravityFlags one way into a view's layout gravity, which sets where the view sits
 * inside its parent.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings;

public class LayoutGravityBinding : MvxAndroidTargetBinding
{
    public LayoutGravityBinding(object target) : base(target)
    {
    }

    public override Type TargetType => typeof(GravityFlags);

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    protected override void SetValueImpl(object target, object value)
    {
        if (!(target is View view) || value is not GravityFlags gravityFlags) return;
        
        // Only FrameLayout and LinearLayout parameters are handled. A view with any other layout
        // parameters, or with none yet, is left unchanged.
        if (view.LayoutParameters is FrameLayout.LayoutParams frameLayoutParams)
        {
            frameLayoutParams.Gravity = gravityFlags;
        }
        else if (view.LayoutParameters is LinearLayout.LayoutParams linearLayoutParams)
        {
            linearLayoutParams.Gravity = gravityFlags;
        }
    }
}
