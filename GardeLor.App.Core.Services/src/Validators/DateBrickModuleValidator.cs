/*
 * Checks a required date brick against its mode: Date needs a date, Time needs a time, DateTime
 * needs both, and anything else yields a single SelectionRequiredError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules.DateBrick;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services.Validators
{
    public class DateBrickModuleValidator : IModuleValidator
    {
        private readonly DateBrickModule module;

        public DateBrickModuleValidator(DateBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // A brick that is not required passes even if no date or time is set.
            if (!module.Brick.IsRequired)
            {
                return Enumerable.Empty<IModuleValidationError>();
            }

            // Each satisfied case returns early; an unsatisfied one breaks out to the error. For
            // example, in DateTime mode with Date set but Time null, the check fails and the error
            // is returned.
            switch (module.Brick.DateMode)
            {
                case DateBrick.ModeEnum.Date:
                    if (module.Date != null)
                    {
                        return Enumerable.Empty<IModuleValidationError>();
                    }
                    break;

                case DateBrick.ModeEnum.Time:
                    if (module.Time != null)
                    {
                        return Enumerable.Empty<IModuleValidationError>();
                    }
                    break;

                case DateBrick.ModeEnum.DateTime:
                    if (module.Date != null && module.Time != null)
                    {
                        return Enumerable.Empty<IModuleValidationError>();
                    }
                    break;
            }

            // A required brick whose mode matches none of the cases also reaches this error.
            return new[]
            {
                new SelectionRequiredError()
            };
        }
    }
}
