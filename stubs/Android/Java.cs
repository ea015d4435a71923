// Compile-only stand-in for Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Util.Regex, Java.Interop, Org.Xml.Sax):
// declarations that 010 calls; nothing runs.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Stands in for Mono.Android's Java wrappers so calling code compiles. No Java VM is reached.
    /// Handle is always IntPtr.Zero, unlike Mono.Android, where it refers to the Java peer.
    /// </summary>
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => base.ToString();
        public static implicit operator Object(string value) => new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(double value) => new Double(value);
        public static explicit operator string(Object value) => value?.ToString();
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;
        public String() { value = ""; }
        public String(string value) { this.value = value ?? ""; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
        public override string ToString() => value;
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public interface IRunnable : IJavaObject { void Run(); }

    public class Runnable : Object, IRunnable
    {
        private readonly Action handler;
        public Runnable() { }
        public Runnable(Action handler) { this.handler = handler; }
        public virtual void Run() => handler?.Invoke();
    }

    public abstract class Number : Object { }
    public sealed class Integer : Number { public Integer(int value) { IntValue = value; } public int IntValue { get; } }
    public sealed class Long : Number { public Long(long value) { Value = value; } private long Value { get; } public long LongValue() => Value; }
    public sealed class Float : Number { public Float(float value) { Value = value; } private float Value { get; } public float FloatValue() => Value; public static int Compare(float f1, float f2) => f1.CompareTo(f2); }
    public sealed class Double : Number { public Double(double value) { Value = value; } private double Value { get; } public double DoubleValue() => Value; }
    public sealed class Boolean : Object { public Boolean(bool value) { Value = value; } private bool Value { get; } public bool BooleanValue() => Value; public static readonly Boolean True = new Boolean(true); public static readonly Boolean False = new Boolean(false); public static implicit operator bool(Boolean b) => b != null && b.Value; public static implicit operator Boolean(bool b) => new Boolean(b); }

    public sealed class Class : Object { public static Class FromType(Type type) => new Class(); }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, Throwable cause) : base(message, cause) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }
    public class Exception : Throwable { public Exception() { } public Exception(string message) : base(message) { } }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException() { } public IllegalStateException(string message) : base(message) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException() { } public IllegalArgumentException(string message) : base(message) { } }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) { Path = pathname; }
        public File(File parent, string child) { Path = System.IO.Path.Combine(parent?.Path ?? "", child); }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? "", child); }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        /// <summary>
        /// Mkdirs and Delete throw NotSupportedException here, unlike Java.IO.File, which creates
        /// or deletes the path and returns whether it succeeded.
        /// </summary>
        public bool Mkdirs() => throw new NotSupportedException();
        public bool Delete() => throw new NotSupportedException();
    }
    public class IOException : Java.Lang.Exception { public IOException() { } public IOException(string message) : base(message) { } }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object { public static Locale Default => new Locale(); }
}

namespace Java.Util.Regex
{
    [Flags] public enum RegexOptions { None = 0, CaseInsensitive = 2, Multiline = 8 }
    public sealed class Pattern : Java.Lang.Object
    {
        /// <summary>
        /// The regex and flags are ignored, and every Matcher reports no match: Find and Matches
        /// give false, Group gives null, and Start and End give -1. java.util.regex instead
        /// compiles the pattern and matches the input.
        /// </summary>
        public static Pattern Compile(string regex) => new Pattern();
        public static Pattern Compile(string regex, RegexOptions flags) => new Pattern();
        public Matcher Matcher(Java.Lang.ICharSequence input) => new Matcher();
        public Matcher Matcher(string input) => new Matcher();
    }
    public sealed class Matcher : Java.Lang.Object
    {
        public bool Find() => false;
        public int Start() => -1;
        public int End() => -1;
        public string Group() => null;
        public string Group(int group) => null;
        public bool Matches() => false;
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        /// <summary>
        /// Uses a plain C# as-cast, which gives null when the object does not implement TResult,
        /// unlike Mono.Android, which casts the Java peer through JNI.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
    }
}

namespace Org.Xml.Sax
{
    public interface IXMLReader : IJavaObject { }
}
