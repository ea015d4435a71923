/*
 * Two internal attributes store nullable reference annotations as bytes. NullableContextAttribute
 * holds one default flag for a type or method, and NullableAttribute holds one flag per type
 * position. By the standard C# nullable metadata convention, 0 means oblivious, 1 not annotated
 * and 2 annotated.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// AllowMultiple and Inherited are false, so each target carries at most one instance and
    /// derived types do not see it.
    /// </summary>
    [System.AttributeUsage( System.AttributeTargets.Class | System.AttributeTargets.Delegate | System.AttributeTargets.Interface | System.AttributeTargets.Method | System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false )]
    internal sealed class NullableContextAttribute : System.Attribute
    {
        public readonly byte Flag;
        public NullableContextAttribute( byte a )
        {
            Flag = a;
        }
    }

    [System.AttributeUsage( System.AttributeTargets.Class | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.GenericParameter | System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false )]
    internal sealed class NullableAttribute : System.Attribute
    {
        public readonly byte[] NullableFlags;
        public NullableAttribute( byte a )
        {
            // A single byte is wrapped in an array, so NullableAttribute(2) gives NullableFlags
            // {2} and readers always get an array.
            NullableFlags = new byte[] { a };
        }
        public NullableAttribute( byte[] a )
        {
            // The given array reference is stored as is, without copying.
            NullableFlags = a;
        }
    }
}
