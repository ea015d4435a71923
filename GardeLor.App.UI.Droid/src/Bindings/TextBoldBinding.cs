/*
 * Switches a TextView between bold and normal type from a bound bool, where true means bold.
 * Non-bool values are ignored, and the null typeface makes Android use its default family in that
 * style.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings;

public class TextBoldBinding : MvxAndroidTargetBinding
{
    public TextBoldBinding(TextView textView) : base(textView)
    {
    }

    public override Type TargetType => typeof(bool);

    protected override void SetValueImpl(object target, object value)
    {
        if (!(target is TextView tv) || !(value is bool isBold))
        {
            return;
        }

        var typeFaceStyle = isBold ? TypefaceStyle.Bold : TypefaceStyle.Normal;
        tv.SetTypeface(null, typeFaceStyle);
    }
}
