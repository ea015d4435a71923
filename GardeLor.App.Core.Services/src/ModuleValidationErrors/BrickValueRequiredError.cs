/*
 * Validation error that returns the localized text for a missing brick value and carries the
 * NonCriticHint attribute.
 */
using GardeLor.App.Core.Services.Attributes;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    [NonCriticHint]
    public class BrickValueRequiredError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.BrickValueRequiredError_ErrorText;
        }
    }
}
