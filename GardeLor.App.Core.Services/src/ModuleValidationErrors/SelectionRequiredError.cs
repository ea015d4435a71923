/*
 * Validation error that returns the localized text for a required selection and carries the
 * NonCriticHint attribute.
 */
using GardeLor.App.Core.Services.Attributes;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    [NonCriticHint]
    public class SelectionRequiredError : IModuleValidationError
    {
        public string ErrorText()
        {
            return AppResources.SelectionRequiredError_ErrorText;
        }
    }
}
