/*
 * Reports a SelectionRequiredError when the data-set brick is required and its data field has no
 * value or an empty collection; otherwise it yields nothing.
 */
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Model.Definition;
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class DataSetBrickModuleValidator : IModuleValidator
    {
        private readonly DataSetBrickModule module;

        public DataSetBrickModuleValidator(DataSetBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // A null Brick makes the condition false, so no error, while a null DataField or Value
            // on a required brick counts as empty.
            if (module?.Brick?.IsRequired == true
                && (module?.DataField?.Value == null || module.DataField.Value.Count <= 0))
            {
                yield return new SelectionRequiredError();
            }
        }
    }
}
