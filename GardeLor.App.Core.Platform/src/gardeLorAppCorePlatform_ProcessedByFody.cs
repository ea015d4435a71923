#pragma warning disable

// ReSharper disable once CheckNamespace;
class gardeLorAppCorePlatform_ProcessedByFody
{
  /// <summary>
  /// Marker constants recording which Fody and RuntimeNullables builds processed this assembly.
  /// </summary>
  internal const string FodyVersion = "6.3.0.0";
  internal const string RuntimeNullables = "0.9.6.0";
}
