/*
 * Pushes a bound Android Color one way into an ImageTextView, setting both the default and the
 * pressed image color to it, so the image keeps the same tint when pressed. Values of any other
 * type are ignored.
 */
using System;
using Android.Graphics;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings;

public class ImageTextViewBeforeIconColorBinding : MvxAndroidTargetBinding
{
    public ImageTextViewBeforeIconColorBinding(ImageTextView target) : base(target)
    {
    }

    public override Type TargetType => typeof(Color);

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    protected override void SetValueImpl(object target, object value)
    {
        if (target is ImageTextView imageTextView && value is Color color)
        {
            imageTextView.ImageDefaultColor = color;
            imageTextView.ImagePressedColor = color;
        }
    }
}
