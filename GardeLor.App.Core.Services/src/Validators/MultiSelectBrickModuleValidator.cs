/*
 * Yields a SelectionRequiredError when the multi-select brick is required and its data field has
 * no Values collection or an empty one.
 */
using GardeLor.App.Core.Services.BrickModules;
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class MultiSelectBrickModuleValidator : IModuleValidator
    {
        private readonly MultiSelectboxBrickModule module;

        public MultiSelectBrickModuleValidator(MultiSelectboxBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // A null Brick means no error, while a missing DataField or a null Values on a
            // required brick counts the same as an empty selection.
            if (module?.Brick?.IsRequired == true
                && (module?.DataField?.Values == null || module.DataField.Values.Count <= 0))
            {
                yield return new SelectionRequiredError();
            }
        }
    }
}
