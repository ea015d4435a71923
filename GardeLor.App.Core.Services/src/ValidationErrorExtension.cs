/*
 * Sorts validation errors by reflection: an error is non-critical when its runtime type carries
 * NonCriticHintAttribute, and critical otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GardeLor.App.Core.Services.Attributes;
using GardeLor.App.Core.Services.ModuleValidationErrors;

namespace GardeLor.App.Core.Services
{
    public static class ValidationErrorExtension
    {
        /// <summary>
        /// True when at least one error is critical; an empty sequence gives false.
        /// </summary>
        public static bool HasDataCriticErrors(this IEnumerable<IModuleValidationError> errors) =>
            errors != null
                ? errors.Any(IsCriticalError)
                : throw new ArgumentNullException(nameof(errors));

        public static bool IsCriticalError(this IModuleValidationError error) =>
            error != null
                ? !error.IsNonCriticalError()
                : throw new ArgumentNullException(nameof(error));

        /// <summary>
        /// Reads attributes from the concrete runtime type, not from the interface, so the
        /// attribute must be found on that class.
        /// </summary>
        public static bool IsNonCriticalError(this IModuleValidationError error) =>
            error != null
                ? error.GetType()
                    .GetCustomAttributes<NonCriticHintAttribute>()
                    .Any()
                : throw new ArgumentNullException(nameof(error));
    }
}
