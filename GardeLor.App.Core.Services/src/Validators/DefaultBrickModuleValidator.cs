/*
 * Fallback check for any module with a data field: when its brick is requirable and required, a
 * null data field yields a BrickValueRequiredError.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Services.Validators
{
    public class DefaultBrickModuleValidator : IModuleValidator
    {
        private readonly IBrickModuleWithDataField module;

        public DefaultBrickModuleValidator(IBrickModuleWithDataField module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // Bricks that do not implement IRequirableBrick are never flagged here.
            if (module?.Brick is IRequirableBrick requirableBrick && requirableBrick.IsRequired)
            {
                // Only a null field counts as missing; a field that exists but holds empty content
                // passes.
                if (module.DataField == null)
                {
                    yield return new BrickValueRequiredError();
                }
            }
        }
    }
}
