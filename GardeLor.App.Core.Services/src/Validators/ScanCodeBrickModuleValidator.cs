/*
 * Checks a scanned code: a blank value fails only a required brick. Any other value is tested
 * against the brick's optional regular expression, yielding at most one error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Services.Validators
{
    public class ScanCodeBrickModuleValidator : IModuleValidator
    {
        private readonly ScanCodeBrickModule module;

        public ScanCodeBrickModuleValidator(ScanCodeBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // A blank value ends the check here, so the pattern is never tried on it, even for a
            // non-required brick.
            if (module.Value.IsNullOrWhiteSpace())
            {
                if (module.Brick.IsRequired)
                {
                    yield return new BrickValueRequiredError();
                }
                yield break;
            }

            // As for input bricks, the pattern only has to match somewhere unless it is anchored.
            if (!string.IsNullOrEmpty(module.Brick.ValidationPattern)
                && !new Regex(module.Brick.ValidationPattern).Match(module.Value).Success)
            {
                // The pattern is compiled anew on each validation. An invalid pattern makes the
                // Regex constructor throw ArgumentException while the result is enumerated, not
                // when this validator is built.
                yield return new RegexMismatchError(null);
            }
        }
    }
}
