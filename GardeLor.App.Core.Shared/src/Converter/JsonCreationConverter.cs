/*
 * Provides a read-only Json.NET converter base in which a subclass picks the concrete instance to
 * build from the JSON, and the serializer then fills that instance's properties. Reading buffers
 * the whole object into a JObject, calls Create on it, and replays it into the chosen instance.
 * Writing is refused.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Shared.Converter
{
	public abstract class JsonCreationConverter<T> : JsonConverter
	{
		protected abstract T Create(JObject jObject);

		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType)
		{
			if (objectType == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("objectType");
			}

			// Accepts T and any type assignable to it, so one converter covers a whole type
			// hierarchy.
			return typeof(T).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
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
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			var jObject = JObject.Load(reader);
			var target = Create(jObject);
			// The buffered object is replayed through a fresh reader. Copying the source reader's
			// culture and date and float settings makes values parse the same way they would
			// without this converter.
			var jsonReader = jObject.CreateReader();
			jsonReader.Culture = reader.Culture;
			jsonReader.DateParseHandling = reader.DateParseHandling;
			jsonReader.DateTimeZoneHandling = reader.DateTimeZoneHandling;
			jsonReader.FloatParseHandling = reader.FloatParseHandling;
			serializer.Populate(jsonReader, target);
			return target;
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
			throw new NotSupportedException();
		}
	}
}
