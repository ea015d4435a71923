using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace RuntimeNullables;

[SuppressMessage("ReSharper", "RedundantNullableFlowAttribute")]
[GeneratedCode("RuntimeNullables.Fody", "0.9.6")]
static class ThrowHelpers
{
    internal static void ThrowArgumentNull(string paramName) => throw new ArgumentNullException(paramName);
}
