/*
 * Applies a bound style resource id to a TextView as its text appearance. It then reads top
 * padding, bottom padding and extra line spacing from the same style and applies them as well. A
 * value of zero, or one that is not an int, is ignored.
 */
using System;
using Android.Content.Res;
using Android.Widget;
using AndroidX.Core.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings;

public class TextStyleBinding : MvxAndroidTargetBinding
{
    public TextStyleBinding(TextView textView) : base(textView)
    {
    }

    public override Type TargetType => typeof(int);

    protected override void SetValueImpl(object target, object value)
    {
        var textView = target as TextView;
        
        if (textView == null || !(value is int style) || style == 0)
            return;
        
        TextViewCompat.SetTextAppearance(textView, style);

        // Obtain resource IDs of line spacing and paddings for the given theme style
        var systemResources = Resources.System;
        // GetIdentifier returns 0 when an attribute is not found, and the fallback after the null
        // check also gives 0.
        var paddingTopOverrideResId = systemResources?.GetIdentifier("paddingTop",          "attr", "android") ?? 0;
        var paddingBottomOverrideResId =systemResources?.GetIdentifier("paddingBottom",        "attr", "android") ?? 0;
        var lineSpacingOverrideResId = systemResources?.GetIdentifier("lineSpacingExtra",     "attr", "android") ?? 0;

        // Override paddings and line spacing
        int paddingTop, paddingBottom, lineSpacing;
        var styledAttrs = textView.Context?.ObtainStyledAttributes(style, new[] {
                paddingTopOverrideResId, paddingBottomOverrideResId,
                lineSpacingOverrideResId});

        if(styledAttrs == null)
            return;
        try
        {
            // Indices 0, 1 and 2 follow the order of the attribute array above. An attribute the
            // style does not set reads as 0, so that padding or spacing becomes 0.
            paddingTop = styledAttrs.GetDimensionPixelSize(0, 0);
            paddingBottom = styledAttrs.GetDimensionPixelSize(1, 0);
            lineSpacing = styledAttrs.GetDimensionPixelSize(2, 0);
        } 
        finally
        {
            // Recycle runs in finally so the TypedArray is returned even if a read throws.
            styledAttrs.Recycle();
        }
    
        textView.SetPadding(textView.PaddingLeft, paddingTop, textView.PaddingRight, paddingBottom);
        // The multiplier of 1.0 keeps the normal line height and adds only the extra spacing.
        textView.SetLineSpacing(lineSpacing, 1.0f);
    }
}
