/*
 * Validation error for a regex mismatch. A null custom message gives the generic localized text,
 * and any other message is appended to the localized custom-error prefix.
 */
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class RegexMismatchError : IModuleValidationError
    {
        private readonly string customErrorMessage;

        public RegexMismatchError(string customErrorMessage)
        {
            this.customErrorMessage = customErrorMessage;
        }

        public string ErrorText()
        {
            return this.customErrorMessage is null
                ? AppResources.RegexMismatchError_ErrorText
                : AppResources.RegexMismatchError_CustomErrorPrefixText + this.customErrorMessage;
        }
    }
}
