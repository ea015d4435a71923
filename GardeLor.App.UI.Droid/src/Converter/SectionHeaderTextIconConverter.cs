/*
 * Builds a section header label and, for editable forms, appends a pin icon after the name. The
 * bool parameter marks a read-only form; read-only forms and blank names get the plain text
 * without an icon.
 */
using System;
using System.Globalization;
using AndroidX.AppCompat.Content.Res;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Converter
{
    public class SectionHeaderTextIconConverter : MvxValueConverter<string, Android.Text.SpannableStringBuilder>
    {
        protected override Android.Text.SpannableStringBuilder Convert(string value, Type targetType, object parameter,
            CultureInfo culture)
        {
            bool readonlyForm;
            if (parameter is bool param)
            {
                readonlyForm = param;
            }
            else
            {
                throw new ArgumentException("parameter needs to be a bool");
            }


            // Name + Pin
            if (readonlyForm || string.IsNullOrWhiteSpace(value))
                return new Android.Text.SpannableStringBuilder(value);

            // Two non-breaking spaces: the first keeps a gap that never splits the pin from the
            // name across lines, the second is the character the icon covers. Example: "Kitchen"
            // gives length 9, icon span 8 to 9.
            var builder = new Android.Text.SpannableStringBuilder(value + "\u00A0\u00A0");


            var context = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            var icon = AppCompatResources.GetDrawable(context, Resource.Drawable.ic_section_pin);
            if (icon == null)
                throw new Exception("Could not load drawable");

            // The span draws and measures the drawable by its bounds, so they are set to the
            // intrinsic size first.
            icon.SetBounds(0, 0, icon.IntrinsicWidth, icon.IntrinsicHeight);
            builder.SetSpan(new VerticalImageSpan(icon),
                builder.Length() - 1,
                builder.Length(),
                Android.Text.SpanTypes.InclusiveInclusive);

            return builder;
        }
    }
}
