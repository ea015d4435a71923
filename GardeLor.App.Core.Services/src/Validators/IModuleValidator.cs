/*
 * Validates a module and returns its errors, which may be an empty sequence.
 */
using GardeLor.App.Core.Services.ModuleValidationErrors;
using System.Collections.Generic;

namespace GardeLor.App.Core.Services.Validators
{
    public interface IModuleValidator
    {
        IEnumerable<IModuleValidationError> Validate();
    }
}
