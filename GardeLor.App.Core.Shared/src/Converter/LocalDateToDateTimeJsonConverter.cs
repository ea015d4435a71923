/*
 * Reads NodaTime LocalDate values from JSON that holds either a plain date or a full instant
 * timestamp. It writes them back as plain dates using NodaTime's stock date converter.
 */
using System;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using static NodaTime.Serialization.JsonNet.NodaConverters;

namespace GardeLor.App.Core.Shared.Converter
{
	public class LocalDateToDateTimeJsonConverter : JsonConverter
	{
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
			if (objectType != typeof(LocalDate))
			{
				throw new JsonSerializationException($"Unexpected value when converting date. Expected NodaTime.LocalDate, got {objectType}.");
			}
			// The plain date format is tried first. When that parse throws a
			// JsonSerializationException, the same value is parsed again as an instant.
			try
			{
				return LocalDateConverter.ReadJson(reader, typeof(LocalDate), existingValue, serializer) as LocalDate?;
			}
			catch (JsonSerializationException)
			{
				var instant =
					InstantConverter.ReadJson(reader, typeof(Instant), existingValue, serializer) as Instant?;

				// An instant keeps only its UTC calendar day. An instant at 23:30 UTC stays on
				// that UTC day, even on a device where it is already the next day locally.
				return instant?.InUtc().LocalDateTime.Date;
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
			if (!(value is LocalDate))
			{
				throw new JsonSerializationException($"Unexpected value when converting date. Expected NodaTime.LocalDate, got {value?.GetType()}.");
			}
			LocalDateConverter.WriteJson(writer, value, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			if (objectType == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("objectType");
			}
			return objectType == typeof(LocalDate);
		}
	}
}
