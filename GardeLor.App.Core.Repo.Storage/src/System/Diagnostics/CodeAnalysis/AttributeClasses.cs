using System;

namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Specifies that a method or property will ensure that the listed field and property members have
/// non-null or output values when the method returns.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
[ExcludeFromCodeCoverage]
[DebuggerNonUserCode]
internal sealed class MemberNotNullAttribute : Attribute
{
    /// <summary>Gets field or property member names.</summary>
    public string[] Members { get; }

    /// <summary>
    /// Initializes the attribute with a field or property member.
    /// </summary>
    /// <param name="member">
    /// The field or property member that is promised to be not-null.
    /// </param>
    public MemberNotNullAttribute(string member) => Members = new[] { member };

    /// <summary>
    /// Initializes the attribute with the list of field and property members.
    /// </summary>
    /// <param name="members">
    /// The list of field and property members that are promised to be not-null.
    /// </param>
    public MemberNotNullAttribute(params string[] members) => Members = members;
}

/// <summary>
/// Specifies that the method or property will ensure that the listed field and property members have
/// non-null or output values when the method returns with the specified return value condition.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
[ExcludeFromCodeCoverage]
[DebuggerNonUserCode]
internal sealed class MemberNotNullWhenAttribute : Attribute
{
    /// <summary>Gets the return value condition.</summary>
    public bool ReturnValue { get; }

    /// <summary>Gets field or property member names.</summary>
    public string[] Members { get; }

    /// <summary>
    /// Initializes the attribute with the specified return value condition and a field or property member.
    /// </summary>
    /// <param name="returnValue">
    /// The return value condition. If the method returns this value, the associated parameter will not be null.
    /// </param>
    /// <param name="member">
    /// The field or property member that is promised to be not-null.
    /// </param>
    public MemberNotNullWhenAttribute(bool returnValue, string member)
    {
        // .NET Standard 2.1 lacks this attribute; the compiler matches it by name and namespace,
        // so both must stay as they are for the nullability analysis to use it.
        ReturnValue = returnValue;
        // A single member is wrapped in an array so that both constructors expose the same Members
        // shape.
        Members = new[] { member };
    }

    /// <summary>
    /// Initializes the attribute with the specified return value condition and list of field and property members.
    /// </summary>
    /// <param name="returnValue">
    /// The return value condition. If the method returns this value, the associated parameter will not be null.
    /// </param>
    /// <param name="members">
    /// The list of field and property members that are promised to be not-null.
    /// </param>
    public MemberNotNullWhenAttribute(bool returnValue, params string[] members)
    {
        // ReturnValue is the result (true or false) after which the listed members count as
        // non-null; for the other result the compiler promises nothing.
        ReturnValue = returnValue;
        // The params array is stored as passed, so an empty argument list gives an empty Members
        // array.
        Members = members;
    }
}
