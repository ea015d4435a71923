/*
 * Switches a TextView between normal and italic type from a bound bool: true gives normal, false
 * gives italic. Non-bool values are ignored, and the null typeface means Android's default family.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings;

public class TextItalicBinding : MvxAndroidTargetBinding
{
    public TextItalicBinding(TextView textView) : base(textView)
    {
    }

    public override Type TargetType => typeof(bool);

    protected override void SetValueImpl(object target, object value)
    {
        if (!(target is TextView tv) || !(value is bool isNormal))
        {
            return;
        }

        var typeFaceStyle = isNormal ? TypefaceStyle.Normal : TypefaceStyle.Italic;
        tv.SetTypeface(null, typeFaceStyle);
    }
}
