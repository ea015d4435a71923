// Compile-only stand-in for Mono.Android (Android.Runtime, Xamarin.Android.Net): declarations that 010 calls; nothing runs.
using System;
using System.Net;
using System.Net.Http;

namespace Android.Runtime
{
    /// <summary>A managed peer of a Java object.</summary>
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2, DoNotRegister = 16 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager { public static void UpdateIdValues() { } }

    public static class Extensions
    {
        /// <summary>
        /// A plain 'as' cast that gives null on mismatch; the real JavaCast goes through JNI and
        /// throws.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
    }
}

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
    }
}
