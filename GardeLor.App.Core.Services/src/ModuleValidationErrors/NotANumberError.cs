/*
 * Stateless validation error that returns the localized message for a value that is not a number.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class NotANumberError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.NotANumberError_ErrorText;
        }
    }
}
