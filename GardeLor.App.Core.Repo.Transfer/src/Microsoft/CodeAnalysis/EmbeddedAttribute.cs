using System;

// ReSharper disable once CheckNamespace
namespace Microsoft.CodeAnalysis;

/// <summary>
/// Name and namespace match what the compiler looks for, so defining it here makes it available
/// without a framework reference.
/// </summary>
internal sealed class EmbeddedAttribute : Attribute
{ }
