#pragma warning disable
namespace RuntimeNullables;

using System;
using System.CodeDom.Compiler;

[GeneratedCode("RuntimeNullables.Fody", "0.9.6")]
internal static class ThrowHelpers
{
    internal static void ThrowArgumentNull(string paramName)
    {
        throw new ArgumentNullException(paramName);
    }
}
