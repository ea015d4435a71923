/*
 * Maps VersionInfo to and from a JSON string and passes null through in both directions. Reading
 * parses with the VersionInfo string constructor, and writing uses its ToString.
 */
using System;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Shared.Converter
{
	public class VersionInfoConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			if (objectType == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("objectType");
			}
			return objectType == typeof(VersionInfo);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("reader");
			}
			if (objectType == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("objectType");
			}
			if (serializer == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("serializer");
			}
			// Only string and null tokens are accepted. A number such as 2, or an object, fails
			// with a JsonSerializationException instead of being coerced.
			switch (reader.TokenType)
			{
				case JsonToken.String:
				{
					// The type pattern also rejects a string token whose Value is not actually a
					// string.
					if (reader.Value is string { } versionString)
					{
						return new VersionInfo(versionString);
					}
					throw new JsonSerializationException($"Error parsing version string: {reader.Value}");
				}
				case JsonToken.Null:
				{
					return null;
				}
				default:
				{
					throw new JsonSerializationException("Unexpected token or value when parsing version");
				}
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (writer == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("writer");
			}
			if (serializer == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("serializer");
			}

			// Null is written as a JSON null, matching how ReadJson returns null for a null token,
			// so a property round-trips unchanged.
			switch (value)
			{
				case null:
					writer.WriteNull();
					return;
				case VersionInfo versionInfo:
					writer.WriteValue(versionInfo.ToString());
					return;
				default:
					throw new JsonSerializationException("Expected VersionInfo object value");
			}
		}
	}
}
