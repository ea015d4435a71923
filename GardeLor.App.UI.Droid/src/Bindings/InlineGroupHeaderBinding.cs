/*
 * Switches a TextView between normal and bold type from a bound bool: true gives normal, false
 * gives bold. Non-bool values are ignored, and the null typeface makes Android use its default
 * family in that style.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings;

public class InlineGroupHeaderBinding : MvxAndroidTargetBinding
{
    public InlineGroupHeaderBinding(TextView textView) : base(textView)
    {
    }

    public override Type TargetType => typeof(object);

    protected override void SetValueImpl(object target, object value)
    {
        var tv = target as TextView;
        if (tv == null || !(value is bool))
        {
            return;
        }

        var typeFaceStyle = (bool)value ? TypefaceStyle.Normal : TypefaceStyle.Bold;
        tv.SetTypeface(null, typeFaceStyle);
    }
}
