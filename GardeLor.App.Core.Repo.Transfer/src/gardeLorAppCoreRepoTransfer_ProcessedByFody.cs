/*
 * Holds two internal version-string constants, each suppressed against the unused-member rule with
 * the justification that it records a package version.
 */
using System.Diagnostics.CodeAnalysis;

internal class gardeLorAppCoreRepoTransfer_ProcessedByFody
{
    [SuppressMessage( "Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "Package version" )]
    internal const string FodyVersion = "6.3.0.0";
    [SuppressMessage( "Minor Code Smell", "S1144:Unused private types or members should be removed", Justification = "Package version" )]
    internal const string RuntimeNullables = "0.9.6.0";
}
