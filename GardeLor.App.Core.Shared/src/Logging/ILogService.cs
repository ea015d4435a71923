using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Shared.Logging
{
    /// <summary>
    /// Interface for Diagnostics tracking integrations (e.g. Microsoft.AppCenter/Analytics)
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// The caller line number, file path and member name are filled in by the compiler; callers
        /// should leave them unset so the real call site is recorded.
        /// </summary>
        void Error([Localizable(false)] string developerMessage, IDictionary<string, string> extraData = default, [CallerLineNumber] int callerLineNumber = default, [CallerFilePath] string callerFilePath = default, [CallerMemberName] string callerMemberName = default);
        void Error(System.Exception exception, IDictionary<string, string> extraData = default, [CallerLineNumber] int callerLineNumber = default, [CallerFilePath] string callerFilePath = default, [CallerMemberName] string callerMemberName = default);
        void Error([Localizable(false)] string developerMessage, System.Exception exception, IDictionary<string, string> extraData = default, [CallerLineNumber] int callerLineNumber = default, [CallerFilePath] string callerFilePath = default, [CallerMemberName] string callerMemberName = default);
        /// <summary>
        /// Info records no caller information, unlike Warning and Error.
        /// </summary>
        void Info([Localizable(false)] string developerMessage, IDictionary<string, string> extraData = default);
        /// <summary>
        /// The message may be omitted, so implementations have to allow a null developer message.
        /// </summary>
        void Warning([Localizable(false)] string developerMessage = default, IDictionary<string, string> extraData = default, [CallerLineNumber] int callerLineNumber = default, [CallerFilePath] string callerFilePath = default, [CallerMemberName] string callerMemberName = default);
    }

    /// <summary>
    /// Event names sent to the diagnostics backend; changing them splits the existing data under
    /// old and new names.
    /// </summary>
    public static class LogEventNames
    {
        public const string Info = nameof(Info);
        public const string Warning = nameof(Warning);
        public const string Error = nameof(Error);
    }

    /// <summary>
    /// Keys for the extraData dictionary; they must not clash with keys that callers pass in.
    /// </summary>
    public static class LogExtraDataNames
    {
        /// <summary>
        /// The name of the method from where the log methode is called.
        /// </summary>
        public const string CallerMemberName = nameof(CallerMemberName);

        /// <summary>
        /// The path to the file that called the logoperation.
        /// </summary>
        public const string CallerFilePath = nameof(CallerFilePath);

        /// <summary>
        /// The number of the line in the file that called the logoperation.
        /// </summary>
        public const string CallerLineNumber = nameof(CallerLineNumber);

        /// <summary>
        /// Additional information for the developer.
        /// </summary>
        public const string DeveloperMessage = nameof(DeveloperMessage);

        /// <summary>
        /// Stacktrace collected in the calling source.
        /// </summary>
        public const string LogStackTrace = "LogStacktrace";

        /// <summary>
        /// The suffix signals that the value is meant to be in UTC.
        /// </summary>
        public const string CreationDate_UTC = nameof(CreationDate_UTC);        
    }
}
