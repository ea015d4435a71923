/*
 * Stateless validation error that returns the localized message for a number that is not an
 * integer.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class NumberNotAnIntError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.NumberNotAnIntError_ErrorText;
        }
    }
}
