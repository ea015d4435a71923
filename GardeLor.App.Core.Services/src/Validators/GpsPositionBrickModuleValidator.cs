/*
 * Yields a GPSCoordinatesRequiredError when the GPS brick is required and no position has been
 * stored in its data field.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class GpsPositionBrickModuleValidator : IModuleValidator
    {
        private readonly GpsPositionBrickModule module;

        public GpsPositionBrickModuleValidator(GpsPositionBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // A null Brick makes the condition false, so no error is reported.
            if (module?.Brick?.IsRequired == true && module.DataField == null)
            {
                yield return new GPSCoordinatesRequiredError();
            }
        }
    }
}
