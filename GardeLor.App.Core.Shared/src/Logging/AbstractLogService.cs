/*
 * Turns Error, Info and Warning calls into log entry objects and routes them through one private
 * method, InternalLog. That method passes on only entries whose runtime type is ErrorLogEntry,
 * handing them to the abstract LogError that a subclass implements. Info and Warning entries are
 * still built, and a Warning entry captures the current stack trace, but they stop in InternalLog.
 * All three Error overloads end in the three-argument version. That version accepts a null message
 * or a null exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Shared.Logging
{
    public abstract class AbstractLogService : ILogService
    {
        #region --> Constructor & Destructor

        protected AbstractLogService()
        {
        }

        #endregion

        #region --> Override Methods

        /// <summary>
        /// Subclasses write the actual output here. It receives only error entries, and their
        /// EventName is always "Error" because it is set with nameof(Error).
        /// </summary>
        protected abstract void LogError(ErrorLogEntry error);

        #endregion

        #region --> ILogService Implementation

        public void Error(string developerMessage, IDictionary<string, string>? extraData = null, int callerLineNumber = 0, string? callerFilePath = null, string? callerMemberName = null)
        {
            if (developerMessage == null) throw new ArgumentNullException(nameof(developerMessage));

            // A null message is rejected above, so this path always carries a message and a null
            // exception. ErrorLogEntry then puts a placeholder exception in its place.
            Error(developerMessage, null, extraData, callerLineNumber, callerFilePath, callerMemberName);
        }

        public void Error(System.Exception exception, IDictionary<string, string>? extraData = null, int callerLineNumber = 0, string? callerFilePath = null, string? callerMemberName = null)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));
            Error(null, exception, extraData, callerLineNumber, callerFilePath, callerMemberName);
        }

        public void Error(string? developerMessage, System.Exception? exception, IDictionary<string, string>? extraData = null, int callerLineNumber = 0, string? callerFilePath = null, string? callerMemberName = null)
        {
            // includeCurrentStackTrace is false, so error entries store no stack trace chunks in
            // their extra data.
            InternalLog(new ErrorLogEntry(nameof(Error), developerMessage, exception, extraData, false, callerLineNumber, callerFilePath, callerMemberName));
        }

        public void Info(string developerMessage, IDictionary<string, string>? extraData = null)
        {
            if (developerMessage == null) throw new ArgumentNullException(nameof(developerMessage));

            InternalLog(new InfoLogEntry(nameof(Info), developerMessage, extraData));
        }

        public void Warning(string? developerMessage = null, IDictionary<string, string>? extraData = null, int callerLineNumber = 0, string? callerFilePath = null, string? callerMemberName = null)
        {
            InternalLog(new WarningLogEntry(nameof(Warning), developerMessage, extraData, true, callerLineNumber, callerFilePath, callerMemberName));
        }

        #endregion

        #region --> Private Methods

        private void InternalLog(InfoLogEntry logEntry)
        {
            // ErrorLogEntry derives from WarningLogEntry, which derives from InfoLogEntry, so this
            // type test is what separates errors from the other two levels. Info and Warning
            // entries return here without reaching LogError.
            if (logEntry is not ErrorLogEntry errorLogEntry)
            {
                return;
            }
            LogError(errorLogEntry);
        }

        #endregion
    }
}
