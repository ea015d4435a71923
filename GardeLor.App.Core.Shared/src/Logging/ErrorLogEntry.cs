/*
 * Defines the error-level log entry. It extends the warning entry's caller and stack data with an
 * Exception property that is never null. By default it asks the base not to capture the current
 * stack trace.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Shared.Logging
{
    public class ErrorLogEntry : WarningLogEntry
    {
        public ErrorLogEntry(string eventName, string? developerMessage = null, System.Exception? exception = null, IDictionary<string, string>? userExtraData = null, bool includeCurrentStackTrace = false, [CallerLineNumber] int callerLineNumber = 0, [CallerFilePath] string? callerFilePath = null, [CallerMemberName] string? callerMemberName = null) : base(eventName, developerMessage, userExtraData, includeCurrentStackTrace, callerLineNumber, callerFilePath, callerMemberName)
        {
            if (eventName == null) throw new ArgumentNullException(nameof(eventName));

            // A null exception is replaced by a new Exception that is never thrown. Its message
            // embeds the developer message, or the text "No developer message" when that is null
            // as well.
            this.Exception = exception ?? new System.Exception($"HandledErrorWithoutException -> {developerMessage ?? "No developer message"}");
        }

        public System.Exception Exception { get; }
    }
}
