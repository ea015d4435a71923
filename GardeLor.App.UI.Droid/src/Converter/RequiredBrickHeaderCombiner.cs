/*
 * Builds a header from three bound values: text, required flag and valid flag. It appends a bold "
 * *", colored by validity, only when the field is required. A wrong source count or a null or
 * mistyped value yields MvxBindingConstant.DoNothing, which leaves the target unchanged. Unlike
 * the number header, no type label is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using AndroidX.Core.Content;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Plugin.Color;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Model.Definition;
using Resource = GardeLor.App.UI.Droid.Resource;

namespace GardeLor.App.UI.Droid.Converter
{
    public class RequiredBrickHeaderCombiner : MvxValueCombiner
    {
        public override Boolean TryGetValue(IEnumerable<IMvxSourceStep> steps, out Object value)
        {
            var sourceSteps = steps.ToList();
            if (sourceSteps.Count != 3)
            {
                MvxBindingLog.Warning("Wrong parameter Count for RequiredBrickHeaderCombiner");
                value = MvxBindingConstant.DoNothing;
                return true;
            }

            var headerText = sourceSteps[0].GetValue() as String;
            var isRequired = sourceSteps[1].GetValue() as Boolean?;
            var isValid = sourceSteps[2].GetValue() as Boolean?;

            if (headerText == null || isRequired == null || isValid == null)
            {
                value = MvxBindingConstant.DoNothing;
                return true;
            }

            var spannableString = new SpannableStringBuilder(headerText);

            // A non-required header is returned as plain text with no spans.
            if (isRequired == false)
            {
                value = spannableString;
                return true;
            }

            // Resolved only on the path that needs the color resources.
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            // For "Name", the star span covers indices 4 to 6, the space and the star.
            Int32 startLength = spannableString.Length();

            Color color = isValid == true
                                  ? new Color(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                                      Resource.Color.colorValid))
                                  : new Color(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                                      Resource.Color.colorError));

            spannableString.Append(" *");
            spannableString.SetSpan(new ForegroundColorSpan(color), startLength, spannableString.Length(),
                SpanTypes.ExclusiveExclusive);
            // The bold span covers the same range, so only the star part is bold.
            spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), startLength, spannableString.Length(),
                SpanTypes.ExclusiveExclusive);

            value = spannableString;
            return true;
        }
    }
}
