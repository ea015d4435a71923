/*
 * Pushes a bound string one way into an ImageTextView's BeforeIcon. A null value, or a target that
 * is not an ImageTextView, is ignored, so the previous icon stays rather than being cleared.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings;

public class ImageTextViewBeforeIconBinding : MvxAndroidTargetBinding
{
    public ImageTextViewBeforeIconBinding(ImageTextView target) : base(target)
    {
    }

    public override Type TargetType => typeof(string);

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    protected override void SetValueImpl(object target, object value)
    {
        var val = value as string;
        
        if (!(target is ImageTextView imageTextView) || value == null)
        {
            return;
        }

        imageTextView.BeforeIcon = val;
    }
}
