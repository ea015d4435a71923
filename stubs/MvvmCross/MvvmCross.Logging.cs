// Stand-in for the unserved library MvvmCross: only the members GardeLor calls, written from its callers.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Logging
{
    /// <summary>
    /// In MvvmCross, IMvxLog has a single Log method that takes a level, and the per-level calls
    /// are extension methods. This stub declares each level as a member of the interface instead.
    /// </summary>
    public interface IMvxLog { void Trace(string message); void Debug(string message); void Info(string message); void Warn(string message); void Error(string message); void ErrorException(string message, Exception exception); }
}

namespace MvvmCross.Logging
{
    public static class MvxLogExtensions
    {
        public static void Error(this IMvxLog log, Exception exception, string message, params object[] args)
            => log.ErrorException(args == null || args.Length == 0 ? message : SafeFormat(message, args), exception);
        public static void Trace(this IMvxLog log, string message, params object[] args)
            => log.Trace(args == null || args.Length == 0 ? message : SafeFormat(message, args));
        private static string SafeFormat(string message, object[] args)
        {
            try { return string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args); }
            catch (FormatException) { return message; }
        }
    }

    /// <summary>IMvxLog writing "[Level] message" lines to a TextWriter (default: Console.Error), at or above MinimumLevel.</summary>
    public class MvxTextWriterLog : IMvxLog
    {
        public enum Level { Trace, Debug, Info, Warn, Error }
        private readonly System.IO.TextWriter? writer;
        public MvxTextWriterLog(System.IO.TextWriter? writer = null, Level minimumLevel = Level.Info) { this.writer = writer; MinimumLevel = minimumLevel; }
        public Level MinimumLevel { get; set; }
        private void Write(Level level, string message)
        {
            if (level < MinimumLevel) return;
            var target = writer ?? Console.Error;
            lock (target) target.WriteLine($"[{level}] {message}");
        }
        public void Trace(string message) => Write(Level.Trace, message);
        public void Debug(string message) => Write(Level.Debug, message);
        public void Info(string message) => Write(Level.Info, message);
        public void Warn(string message) => Write(Level.Warn, message);
        public void Error(string message) => Write(Level.Error, message);
        public void ErrorException(string message, Exception exception) => Write(Level.Error, message + Environment.NewLine + exception);
    }
}
