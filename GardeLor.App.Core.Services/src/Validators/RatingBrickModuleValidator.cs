/*
 * Reports a missing rating for a required rating brick and nothing else.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class RatingBrickModuleValidator : IModuleValidator
    {
        private readonly RatingBrickModule module;

        public RatingBrickModuleValidator(RatingBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // The module keeps a set rating within 1..MaxRatingCount, so only a missing rating is
            // reported.
            if (module.Brick.IsRequired && module.Value == null)
            {
                // Yielded lazily: the check runs only when the result is enumerated, against the
                // module's value at that moment. A non-required brick never yields an error.
                yield return new BrickValueRequiredError();
            }
        }
    }
}
