/*
 * Validation error that keeps the allowed maximum character count from construction and inserts it
 * into the localized message with FormatWith each time ErrorText is called.
 */
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    public class MaxCharLengthExceededError : IModuleValidationError
    {
        private readonly int maxCharLength;

        public MaxCharLengthExceededError(int maxCharLength)
        {
            this.maxCharLength = maxCharLength;
        }

        public string ErrorText()
        {
            return AppResources.MaxCharLengthExceededError_ErrorText.FormatWith(this.maxCharLength);
        }
    }
}
