/*
 * Validation error that returns the localized message for an invalid mail address, with no state.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class InvalidMailAdressError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.InvalidMailAdressError_ErrorText;
        }
    }
}
