/*
 * Validation error for a number outside its allowed range. It stores which border was exceeded,
 * whether both a minimum and a maximum apply, and the two border values. ErrorText then chooses
 * one of four localized format strings and fills it with the borders formatted with "G".
 */
using System;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class NumberNotInRangeError : IModuleValidationError
    {
        private readonly NumberRangeErrorEnum rangeExceeded;
        private readonly bool                 isMinMaxRange;
        private readonly double               minValue;
        private readonly double               maxValue;

        /// <summary>
        /// The borders may arrive in either order. For example, firstBorder 10 and secondBorder 2
        /// give minValue 2 and maxValue 10.
        /// </summary>
        public NumberNotInRangeError(NumberRangeErrorEnum rangeExceeded, bool isMinMaxRange, double firstBorder,
                                     double secondBorder)
        {
            this.rangeExceeded = rangeExceeded;
            this.isMinMaxRange = isMinMaxRange;

            // min and max need to be set depending on the border that was not exceeded
            minValue = Math.Min(firstBorder, secondBorder);
            maxValue = Math.Max(firstBorder, secondBorder);
        }

        public string ErrorText()
        {
            string errorFormatString;

            // With isMinMaxRange true, both borders go into the text. Otherwise MaxExceeded shows
            // only the maximum and MinExceeded only the minimum. Any other enum value, such as one
            // cast from an int, throws ArgumentOutOfRangeException.
            switch (rangeExceeded)
            {
                case NumberRangeErrorEnum.MaxExceeded:
                    errorFormatString = this.isMinMaxRange
                        ? AppResources.NumberNotInRangeError_ErrorText_CurrentValueToHighWithMinAndMaxRange.FormatWith(FormattedMinValue, FormattedMaxValue)
                        : AppResources.NumberNotInRangeError_ErrorText_CurrentValueToHigh.FormatWith(FormattedMaxValue);
                    break;
                case NumberRangeErrorEnum.MinExceeded:
                    errorFormatString = isMinMaxRange
                        ? AppResources.NumberNotInRangeError_ErrorText_CurrentValueToLowWithMinAndMaxRange.FormatWith(FormattedMinValue, FormattedMaxValue)
                        : AppResources.NumberNotInRangeError_ErrorText_CurrentValueToLow.FormatWith(FormattedMinValue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return errorFormatString;
        }

        /// <summary>
        /// Interpolation formats with the current culture, so 2.5 appears as "2.5" or "2,5"
        /// depending on the locale.
        /// </summary>
        private string FormattedMaxValue => $"{maxValue:G}";

        private string FormattedMinValue => $"{minValue:G}";

        public enum NumberRangeErrorEnum
        {
            MaxExceeded,
            MinExceeded
        }
    }
}
