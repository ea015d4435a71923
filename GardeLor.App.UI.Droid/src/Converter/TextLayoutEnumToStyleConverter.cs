/*
 * Maps a text layout value to the resource id of a style named after it. A null value and any
 * unlisted value both use the normal style.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Model.Definition;
using Resource = GardeLor.App.UI.Droid.Resource;

namespace GardeLor.App.UI.Droid.Converter
{
    public class TextLayoutEnumToStyleConverter : MvxValueConverter<TextLayoutEnum?, Int32>
    {
        protected override Int32 Convert(TextLayoutEnum? value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A missing value is treated as Normal.
            var checkedValue = value ?? TextLayoutEnum.Normal;

            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            String resourceName;

            switch (checkedValue)
            {
                case TextLayoutEnum.Normal:
                    resourceName = "TextBrickNormalStyle";
                    break;
                case TextLayoutEnum.Information:
                    resourceName = "TextBrickInformationStyle";
                    break;
                case TextLayoutEnum.Highlighted:
                    resourceName = "TextBrickHighlightedStyle";
                    break;
                case TextLayoutEnum.GroupLabel:
                    resourceName = "TextBrickGroupLabelStyle";
                    break;
                default:
                    resourceName = "TextBrickNormalStyle";
                    break;
            }

            // Returns -1 only when Resources is null. A style name not found by GetIdentifier
            // gives 0, so callers may see either value when there is no style.
            return mvxAndroidGlobals.ApplicationContext.Resources
                       ?.GetIdentifier(resourceName, "style", mvxAndroidGlobals.ApplicationContext.PackageName) ??
                   -1;
        }
    }
}
