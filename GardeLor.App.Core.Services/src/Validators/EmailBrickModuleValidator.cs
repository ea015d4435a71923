/*
 * Validates an e-mail field and returns at most one error: a required error for a blank required
 * value, or an invalid-address error for a non-blank value that fails the format check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Services.Validators
{
    public class EmailBrickModuleValidator : IModuleValidator
    {
        private readonly EmailBrickModule module;

        public EmailBrickModuleValidator(EmailBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        public IEnumerable<IModuleValidationError> Validate()
        {
            var isValueEmpty = module.Value.IsNullOrWhiteSpace();
            var isRequired = module.Brick.IsRequired;
            var isEmailValid = module.Value.IsValidEmail();

            // Worked cases: blank and not required gives no error; blank and required gives
            // BrickValueRequiredError; "abc" gives InvalidMailAdressError. The two conditions
            // exclude each other because one needs a blank value and the other a non-blank one.
            if (isValueEmpty && isRequired || isValueEmpty == false && isEmailValid == false)
            {
                var brickValueRequiredError = new BrickValueRequiredError();
                var invalidMailAdress = new InvalidMailAdressError();
                if (isValueEmpty && isRequired) return new IModuleValidationError[] { brickValueRequiredError };
                if (isValueEmpty == false && isEmailValid == false) return new IModuleValidationError[] { invalidMailAdress };
            }

            return Enumerable.Empty<IModuleValidationError>();
        }
    }
}
