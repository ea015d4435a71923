/*
 * Reports a missing timestamp for a required timestamp brick and yields no other error.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class TimestampBrickModuleValidator : IModuleValidator
    {
        private readonly TimestampBrickModule module;

        public TimestampBrickModuleValidator(TimestampBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // Only presence is checked: any non-null DataField passes whatever it holds, and a
            // non-required brick always passes.
            if (module.Brick.IsRequired && module.DataField == null)
            {
                yield return new TimeStampRequiredError();
            }
        }
    }
}
