/*
 * Validation error marked NonCriticHint whose ErrorText returns string.Empty, so it supplies no
 * message text.
 */
using GardeLor.App.Core.Services.Attributes;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.ModuleValidationErrors
{
    [NonCriticHint]
    public class InvalidChildError : IModuleValidationError
    {
        public string ErrorText()
        {
            return string.Empty;
        }
    }
}
