#pragma warning disable
namespace RuntimeNullables;

using System;

// The null-check helper that the RuntimeNullables weaver calls; 009 and 006 call it and hold no copy of their own.
public static class ThrowHelpers
{
    public static void ThrowArgumentNull(string paramName)
    {
        throw new ArgumentNullException(paramName);
    }
}
