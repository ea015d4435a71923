/*
 * Validation error for an infinite number, where the flag given at construction picks the message:
 * true gives the negative-infinity text and false the positive-infinity text.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class NumberIsInfinityError : IModuleValidationError
    {
        private readonly bool isNegativeInfinity;

        public NumberIsInfinityError(bool isNegativeInfinity)
        {
            this.isNegativeInfinity = isNegativeInfinity;
        }

        public string ErrorText()
        {
            return isNegativeInfinity
                ? AppResources.NumberIsInfinityError_ErrorText_NegativInfinity
                : AppResources.NumberIsInfinityError_ErrorText_PositivInfinity;
        }
    }
}
