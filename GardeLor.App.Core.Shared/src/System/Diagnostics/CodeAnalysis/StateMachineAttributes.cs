using System.Diagnostics.CodeAnalysis;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Specifies that the method or property will ensure that the listed field and property members have non-
    /// <see langword="null" /> values.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = true)]
    [DebuggerNonUserCode]
    [ExcludeFromCodeCoverage]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        /// <summary>
        /// Single-member form, so the common case needs no array at the call site.
        /// </summary>
        public MemberNotNullAttribute(string member)
        {
            Members = new[] { member };
        }

        /// <summary>
        /// Members are the names of fields or properties the nullable analysis treats as non-null
        /// once the annotated member returns.
        /// </summary>
        public MemberNotNullAttribute(params string[] members)
        {
            Members = members;
        }

        public string[] Members { get; }
    }

    /// <summary>
    /// Specifies that the method or property will ensure that the listed field and property members have non-
    /// <see langword="null" /> values when returning with the specified return value condition.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Property,
        Inherited = false,
        AllowMultiple = true)]
    [DebuggerNonUserCode]
    [ExcludeFromCodeCoverage]
    internal sealed class MemberNotNullWhenAttribute : Attribute
    {
        /// <summary>
        /// The listed members count as non-null only when the annotated method returns this value.
        /// </summary>
        public MemberNotNullWhenAttribute(bool returnValue, string member)
        {
            ReturnValue = returnValue;
            Members = new[] { member };
        }

        /// <summary>
        /// Same as the single-member form, for several names at once.
        /// </summary>
        public MemberNotNullWhenAttribute(bool returnValue, params string[] members)
        {
            ReturnValue = returnValue;
            Members = members;
        }

        public bool ReturnValue { get; }

        public string[] Members { get; }
    }
}
