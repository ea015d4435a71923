using System;
using System.Globalization;
using MvvmCross.Converters;

namespace GardeLor.App.UI.Droid.Converter
{
    /// <summary>
    /// Converter that adjusts the MaxLines property of the corresponding
    /// TextView DEPENDING on the Text property
    /// Reason: In Android -> If text is empty -> MaxLines does not have an
    /// effect and is displayed as a single line instead of the configured
    /// MaxLine
    /// </summary>
    public class MaxLinesConverter : MvxValueConverter<string, int>
    {
        /// <summary>
        /// Without an int or long parameter there is no line limit.
        /// </summary>
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is int) && !(parameter is long))
                return int.MaxValue;

            try
            {
                var param = System.Convert.ToInt32(parameter);
                // Non-blank text gets one line less than configured: with a parameter of 3, blank
                // text gives 3 and other text gives 2.
                return param - (string.IsNullOrWhiteSpace(value) ? 0 : 1);
            }
            catch (Exception)
            {
                return int.MaxValue;
            }
        }
    }
}
