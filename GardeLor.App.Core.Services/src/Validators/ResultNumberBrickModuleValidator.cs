using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class ResultNumberBrickModuleValidator : IModuleValidator
    {
        private readonly ResultNumberBrickModule module;

        public ResultNumberBrickModuleValidator(ResultNumberBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // No result is no error; a result that is no finite number (for example a division by
            // zero) is, so it is kept as faulty value instead of being stored.
            var result = module.Calculation?.Value;
            if (!result.HasValue)
            {
                yield break;
            }

            if (double.IsNaN(result.Value))
            {
                yield return new NotANumberError();
            }
            else if (double.IsInfinity(result.Value))
            {
                yield return new NumberIsInfinityError(double.IsNegativeInfinity(result.Value));
            }
        }
    }
}
