/*
 * Validation error that returns the localized message for invalid line breaks, with no state.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class InvalidLineBreaksError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.InvalidLineBreaksError_ErrorText;
        }
    }
}
