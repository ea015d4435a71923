/*
 * Combines four bound values (header text, required flag, valid flag and number type) into one
 * styled header. The result is the header text, then a label for the number type in light gray and
 * a light typeface. A " *" follows, green or red depending on validity, but only when the field is
 * required. A wrong number of sources, a null, or a value of the wrong type yields
 * MvxBindingConstant.DoNothing, which leaves the target unchanged. Every path returns true, so the
 * binding always takes the value.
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
    public class NumberBrickHeaderCombiner : MvxValueCombiner
    {
        public override Boolean TryGetValue(IEnumerable<IMvxSourceStep> steps, out Object value)
        {
            var sourceSteps = steps.ToList();
            // The order of the sources is fixed: text, required, valid, number type.
            if (sourceSteps.Count != 4)
            {
                MvxBindingLog.Warning("Wrong parameter Count for NumberBrickHeader");
                value = MvxBindingConstant.DoNothing;
                return true;
            }

            var headerText = sourceSteps[0].GetValue() as String;
            // The as-casts give null for a value of another type, so a wrong type is treated the
            // same as null.
            var isRequired = sourceSteps[1].GetValue() as Boolean?;
            var isValid = sourceSteps[2].GetValue() as Boolean?;
            var numberType = sourceSteps[3].GetValue() as NumberTypeEnum?;

            if (headerText == null || isRequired == null || isValid == null || numberType == null)
            {
                value = MvxBindingConstant.DoNothing;
                return true;
            }

            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();


            var spannableString = new SpannableStringBuilder(headerText);

            var headerTextColor = new Color(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                Resource.Color.background_light_gray));
            // Any type other than Decimal shows the count label.
            String plainTextValue = numberType.Value == NumberTypeEnum.Decimal
                                        ? mvxAndroidGlobals.ApplicationContext.GetString(Resource.String
                                            .number_type_plain_brick)
                                        : mvxAndroidGlobals.ApplicationContext.GetString(Resource.String
                                            .number_type_count_brick);

            // Marks where the label starts so the spans below cover only the appended label. For
            // "Amount" the label starts at index 6.
            Int32 startLength = spannableString.Length();

            spannableString.Append(plainTextValue);
            // With ExclusiveExclusive, text inserted later at either edge does not take on the
            // color or typeface.
            spannableString.SetSpan(new ForegroundColorSpan(headerTextColor), startLength,
                spannableString.Length(),
                SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new TypefaceSpan("sans-serif-light"), startLength,
                spannableString.Length(),
                SpanTypes.ExclusiveExclusive);

            // A non-required field stops after the label and gets no star.
            if (isRequired == false)
            {
                value = spannableString;
                return true;
            }

            // Valid uses colorValid, and both invalid and any other state use colorError.
            Color requiredStarColor = isValid == true
                                          ? new Color(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                                              Resource.Color.colorValid))
                                          : new Color(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                                              Resource.Color.colorError));

            // Read again so the star's color starts after the label, not after the header text.
            startLength = spannableString.Length();

            spannableString.Append(" *");
            spannableString.SetSpan(new ForegroundColorSpan(requiredStarColor), startLength,
                spannableString.Length(),
                SpanTypes.ExclusiveExclusive);

            value = spannableString;
            return true;
        }
    }
}
