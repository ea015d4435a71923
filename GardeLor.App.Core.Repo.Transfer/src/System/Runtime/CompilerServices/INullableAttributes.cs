/*
 * Declares two attributes that carry nullability flags as bytes: one for members and parameters,
 * and one for a whole type or method context.
 */
using System;

// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices;

[AttributeUsage( AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false )]
internal sealed partial class NullableAttribute : Attribute
{
    public readonly byte[] NullableFlags;

    /// <summary>
    /// The single-byte constructor stores its flag as a one-element array, so both constructors
    /// fill the same array field.
    /// </summary>
    public NullableAttribute(byte flag)
        => this.NullableFlags = new byte[] { flag };

    public NullableAttribute(byte[] flags)
        => this.NullableFlags = flags;
}


[AttributeUsage( AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false )]
internal sealed partial class NullableContextAttribute : Attribute
{
    public readonly byte Flag;

    public NullableContextAttribute(byte flag)
        => this.Flag = flag;
}
