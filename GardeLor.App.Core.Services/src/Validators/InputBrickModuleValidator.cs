/*
 * Validates free-text input. A blank value yields at most the required error and stops. Otherwise
 * line breaks, maximum length and the validation pattern are checked in that order, each adding
 * its own error, so one value can yield several errors together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Services.Validators
{
    public class InputBrickModuleValidator : IModuleValidator
    {
        private readonly InputBrickModule module;

        public InputBrickModuleValidator(InputBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            if (module.Value.IsNullOrWhiteSpace())
            {
                if (module.Brick.IsRequired)
                {
                    yield return new BrickValueRequiredError();
                }
                // Stops here so the later checks never run on a blank value.
                yield break;
            }

            // Only "\n" is looked for; a value holding a lone "\r" is not flagged.
            if (module.Brick.LineBreakMode == Model.Definition.InputBrick.LineBreakModeEnum.NoUserLineBreaks
                && module.Value.Contains("\n"))
            {
                yield return new InvalidLineBreaksError();
            }

            // Length counts UTF-16 characters; with MaxCharLength 5, "abcdef" has length 6 and
            // yields the error.
            if (module.Brick.MaxCharLength != null && module.Value.Length > module.Brick.MaxCharLength.Value)
            {
                yield return new MaxCharLengthExceededError(module.Brick.MaxCharLength.Value);
            }

            if (module.Brick?.HasValidationPattern != true || module.Brick.ValidationPattern == null)
            {
                yield break;
            }

            // The pattern is not anchored, so any matching substring passes, e.g. pattern "\d"
            // accepts "a1b". An invalid pattern throws while the result is being enumerated.
            var regex = new Regex(module.Brick.ValidationPattern);
            if (!regex.Match(module.Value).Success)
            {
                yield return new RegexMismatchError(module.Brick.ValidationPatternMessage);
            }
        }
    }
}
