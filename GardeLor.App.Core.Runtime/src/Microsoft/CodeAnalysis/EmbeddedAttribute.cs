namespace Microsoft.CodeAnalysis
{
    // OVERVIEW: EmbeddedAttribute is an internal attribute that is added to compiler synthesized types on which users
    //           shouldn't really rely. This is done to avoid adding public APIs to platform assemblies. For example,
    //           anonymous and dynamic types are marked with this attribute.
    //
    // USAGE:    This attribute should be applied to any declaration that is synthesized by the compiler and should
    //           not be referenced by user code.
    //
    // NOTE:     Compilers are responsible for manually emitting this attribute when embedding types.
    internal sealed class EmbeddedAttribute : global::System.Attribute {}
}
