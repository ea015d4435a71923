/*
 * Converts NodaTime LocalDateTime values to and from JSON instants by treating the local value as
 * being in the device's default time zone. That zone is looked up from the IoC container on each
 * call. Reading parses an instant and shifts it into that zone. Writing maps the local time onto
 * the zone and writes the resulting instant.
 */
using System;
using Autofac;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using GardeLor.App.Core.Shared.IoC;
using static NodaTime.Serialization.JsonNet.NodaConverters;

namespace GardeLor.App.Core.Shared.Converter
{
	public class LocalDateTimeToDateTimeJsonConverter : JsonConverter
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
			if (objectType != typeof(LocalDateTime))
			{
				throw new JsonSerializationException($"Unexpected value when converting date. Expected NodaTime.LocalDateTime, got {objectType}.");
			}
			
			// The as cast yields null when the parsed result isn't an Instant, and that null
			// passes through the conditional access to the return value.
			var instant = InstantConverter.ReadJson(reader, typeof(Instant), existingValue, serializer) as Instant?;

			var dateTimeZone = IocContainer.Current.Container.Resolve<IDateTimeZoneProvider>().GetSystemDefault();
			return instant?.InZone(dateTimeZone).LocalDateTime;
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
			
			LocalDateTime localDateTime;
			if (value is LocalDateTime nonNullableValue) {
				localDateTime = nonNullableValue;
			} else {
				throw new JsonSerializationException($"Unexpected value when converting date. Expected NodaTime.LocalDateTime, got {value?.GetType()}.");
			}
			
			var dateTimeZone = IocContainer.Current.Container.Resolve<IDateTimeZoneProvider>().GetSystemDefault();
			// InZoneLeniently resolves local times that a daylight-saving change skips or repeats
			// instead of throwing. A skipped 02:30 moves forward by the gap, to 03:30 for a
			// one-hour gap, and a repeated time takes its earlier occurrence.
			var instant = localDateTime.InZoneLeniently(dateTimeZone).ToInstant();
			InstantConverter.WriteJson(writer, instant, serializer);
		}

		public override bool CanConvert(Type objectType)
		{
			if (objectType == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("objectType");
			}
			return objectType == typeof(LocalDateTime);
		}
	}
}
