/*
 * Carries server error 10301 together with per-brick validation results. These come either from an
 * explicit message and list, or from a CustomError whose Data is deserialized into
 * ValidationResult items. Each result names a brick id, a CodeEnum reason and an optional message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeLor.App.Core.Shared.Exception
{
    public class DataValidationException : BaseJalrefenException
    {
        public const int ServerErrorCode = 10301;

        public List<ValidationResult> ValidationErrors { get; }

        public DataValidationException([Localizable(false)] string message, List<ValidationResult> valError)
            : base(message)
        {
            // Both checks run after the base constructor has received the message. The CustomError
            // path always passes non-null text and a non-null list, so only direct callers can
            // trigger these exceptions.
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (valError == null)
            {
                throw new ArgumentNullException(nameof(valError));
            }

            ValidationErrors = valError;
        }

        /// <summary>
        /// The backend's error data lists the validation results; without them the list is empty.
        /// </summary>
        public DataValidationException(CustomError error)
            : this(error.Text, error.Data?.ToObject<List<ValidationResult>>() ?? new List<ValidationResult>())
        {
        }

        public class ValidationResult
        {
            /// <summary>
            /// Json.NET builds results through this constructor and matches JSON property names to
            /// its parameters; a missing errorMessage stays null.
            /// </summary>
            public ValidationResult(string brickId, CodeEnum code, string? errorMessage = default)
            {
                BrickId = brickId;
                Code = code;
                ErrorMessage = errorMessage;
            }

            public string BrickId { get; set; }
            public CodeEnum Code { get; set; }
            public string? ErrorMessage { get; set; }
        }

        /// <summary>
        /// Codes are written by name, so InvalidType appears as "InvalidType" rather than 2.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum CodeEnum
        {
            MissingData = 0,
            BrickNotExists = 1,
            InvalidType = 2,
            InvalidData = 3
        }
    }
}
