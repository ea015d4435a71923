/*
 * Extends the info entry with the caller's member name, file path and line number. Optionally it
 * also adds the current stack trace, split into numbered chunks, to the default extra data. The
 * constructor records how many chunks were stored, and InternalToString uses that count to read
 * them back in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Shared.Logging
{
    public class WarningLogEntry : InfoLogEntry
    {
        public WarningLogEntry(string eventName, string developerMessage = null, IDictionary<string, string> userExtraData = null, bool includeCurrentStackTrace = true, [CallerLineNumber] int callerLineNumber = 0, [CallerFilePath] string callerFilePath = null, [CallerMemberName] string callerMemberName = null) : base(eventName, developerMessage, userExtraData)
        {
            if (eventName == null) throw new ArgumentNullException(nameof(eventName));


            // A null caller name or path is stored as a null value. Dictionary allows null values
            // even though it does not allow null keys.
            this.defaultExtraData.Add(LogExtraDataNames.CallerMemberName, callerMemberName);
            this.defaultExtraData.Add(LogExtraDataNames.CallerFilePath, callerFilePath);
            this.defaultExtraData.Add(LogExtraDataNames.CallerLineNumber, callerLineNumber.ToString());

            if (includeCurrentStackTrace)
            {
                // Splits into pieces of at most 125 characters, and keeps no more than 10 of them.
                // For example, a 300-character trace gives pieces of 125, 125 and 50 under the
                // suffixes _00, _01 and _02, with a count of 3. Text past 1250 characters is
                // dropped.
                this.logStackTraceChunkCount = this.TextToExtraDataChunks(LogExtraDataNames.LogStackTrace, Environment.StackTrace);
            }
        }

        protected override string InternalToString()
        {
            var s = base.InternalToString();
            s = s + Environment.NewLine +
                "    CallerMemberName: " + this.defaultExtraData[LogExtraDataNames.CallerMemberName];

            s = s + Environment.NewLine +
                "    CallerFilePath: " + this.defaultExtraData[LogExtraDataNames.CallerFilePath];

            s = s + Environment.NewLine +
                "    CallerLineNumber: " + this.defaultExtraData[LogExtraDataNames.CallerLineNumber];

            s = s + Environment.NewLine +
                "    LogStacktrace: ";

            // The count stays 0 when no trace was captured, which leaves the label empty. The
            // chunks are joined with no separator, so this rebuilds the stored, possibly
            // shortened, trace text.
            for (int i = 0; i < this.logStackTraceChunkCount; i++)
            {
                var key = $"{LogExtraDataNames.LogStackTrace}_{i:00}";

                s += this.defaultExtraData[key];
            }

            return s;
        }

        protected int TextToExtraDataChunks(string extraDataName, string text)
        {
            var logStackTraceChunks = text.Split(125, 10)
                .ToList();

            for (int i = 0; i < logStackTraceChunks.Count; i++)
            {
                // The ":00" format pads the index to two digits, which is enough because there are
                // at most ten chunks.
                var chunkName = $"{extraDataName}_{i:00}";
                // Add throws on a key that already exists, so calling this twice with the same
                // extraDataName on one entry fails.
                this.defaultExtraData.Add(chunkName, logStackTraceChunks[i]);
            }

            return logStackTraceChunks.Count;
        }

        private readonly int logStackTraceChunkCount;

    }

}
