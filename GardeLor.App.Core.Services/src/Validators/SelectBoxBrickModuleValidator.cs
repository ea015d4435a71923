/*
 * Reports a missing selection for a required select box and yields no other error.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class SelectBoxBrickModuleValidator : IModuleValidator
    {
        private readonly SelectboxBrickModule module;

        public SelectBoxBrickModuleValidator(SelectboxBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // The module only accepts listed items, so only a missing selection is reported.
            if (module.Brick.IsRequired && module.Value == null)
            {
                // A non-required select box never yields an error. For a required one, any
                // non-null Value passes.
                yield return new SelectionRequiredError();
            }
        }
    }
}
