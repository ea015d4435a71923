/*
 * Holds three MvvmCross value converters that each read a string parameter from the binding. One
 * compares a job state with a named state. One picks one of two style names from a bool and
 * returns its resource id. One picks one of two alpha values from a bool. The first two throw for
 * a missing or malformed parameter. The alpha converter falls back to 1 and 0 instead.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.Core.Content;
using Java.Interop;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Plugin.Color;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Runtime;
using Resource = GardeLor.App.UI.Droid.Resource;

namespace GardeLor.App.UI.Droid.Converter
{
    public class JobStateToBoolConverter : MvxValueConverter<JobStateEnum, bool>
    {
        /// <summary>
        /// The parameter must name a JobStateEnum member. Enum.TryParse also accepts numeric
        /// strings and matches names case-sensitively. The result is true only when the bound state
        /// equals the parsed one.
        /// </summary>
        protected override bool Convert(JobStateEnum value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;

            if (param == null)
            {
                throw new ArgumentNullException(nameof(parameter), "parameter is not a string");
            }

            if (!Enum.TryParse(param, out JobStateEnum expectedState))
            {
                throw new ArgumentException("parameter is not a valid string", nameof(parameter));
            }

            return expectedState == value;
        }
    }

    public class BoolToStyleConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            var param = parameter as string;

            if (param == null)
            {
                throw new ArgumentNullException(nameof(param), "Parameter is not a string in Format <Style>|<Style>");
            }

            // Expects exactly "true style|false style". Both "A" and "A|B|C" throw.
            var styles = param.Split('|');

            if (styles.Length != 2)
            {
                throw new ArgumentException("Parameter is not a string in Format <Style>|<Style>", nameof(param));
            }

            // For example, with "Big|Small" a false value picks "Small".
            var resourceName = value ? styles[0] : styles[1];

            // Returns 0 when Resources is null. GetIdentifier also returns 0 when no style of that
            // name exists in the app package.
            return mvxAndroidGlobals.ApplicationContext.Resources
                       ?.GetIdentifier(resourceName, "style", mvxAndroidGlobals.ApplicationContext.PackageName) ??
                   0;
        }
    }

    /// <summary>
    /// These fields hold the default values; a parameter parsed in one call applies to that call
    /// only and does not change later calls on the same converter instance.
    /// </summary>
    public class BoolToAlphaConverter : MvxValueConverter<bool, double>
    {
        /// <summary>
        /// Used for a missing parameter and for one that does not match the pattern.
        /// </summary>
        private double positiveValue = 1;
        private double negativeValue = 0;

        protected override double Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;

            if (param == null)
            {
                return value ? positiveValue : negativeValue;
            }

            // Each side must be 1, 0, or 0 followed by one character and digits, such as "0.3|1".
            // Values like "1.0" or ".5" do not match and fall back to the defaults.
            System.Text.RegularExpressions.Match match = new System.Text.RegularExpressions.Regex(@"^(1|0|0.\d+)\|(1|0|0.\d+)$").Match(param);

            if (!match.Success)
            {
                return value ? positiveValue : negativeValue;
            }

            // The invariant culture makes '.' the decimal separator whatever the device locale is.
            // For "0.3|1", a true value gives 0.3 and a false value gives 1.
            var parsedPositive = Double.Parse(
                match.Groups[1].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
            var parsedNegative = Double.Parse(
                match.Groups[2].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);

            return value ? parsedPositive : parsedNegative;
        }
    }
}
