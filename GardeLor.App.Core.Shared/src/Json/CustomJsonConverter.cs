/*
 * Holds the process-wide Json.NET settings for reading and writing, all configured for NodaTime
 * types, and exposes helpers for strings, readers and JToken trees. Reads convert DateTime values
 * to local time and writes convert them to UTC. Backend writes also swap in an
 * AttributeFilteringContractResolver. Every helper rejects a null input with
 * ArgumentNullException.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using NodaTime.Xml;

namespace GardeLor.App.Core.Shared.Json
{
    public static class CustomJsonConverter
    {
        private static readonly JsonSerializerSettings ReadSettings;
        private static readonly JsonSerializerSettings SaveSettings;
        private static readonly JsonSerializerSettings SaveSettingsToBackend;
        private static readonly JsonSerializer ReadSerializer;

        /// <summary>
        /// The settings are created once and shared by all calls, so changing one of these objects
        /// would alter every later serialization. ReadSerializer depends on ReadSettings and is
        /// therefore created last.
        /// </summary>
        static CustomJsonConverter()
        {
            ReadSettings = GetReadSerializerSettings();
            SaveSettings = GetWriteSerializerSettings();
            SaveSettingsToBackend = GetWriteSerializerSettingsForBackend();
            ReadSerializer = JsonSerializer.CreateDefault(ReadSettings);
        }

        private static JsonSerializerSettings GetWriteSerializerSettingsForBackend()
        {
            var settings = GetWriteSerializerSettings();
            // A fresh settings object is built here, so the resolver change does not leak into
            // SaveSettings.
            settings.ContractResolver = new AttributeFilteringContractResolver(true);
            return settings.ConfigureForNodaTime(XmlSerializationSettings.DateTimeZoneProvider);
        }

        private static JsonSerializerSettings GetReadSerializerSettings()
        {
            // Uses the same DateTimeZoneProvider as NodaTime's XML support, so zone ids resolve
            // identically in JSON and XML.
            return new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Local
            }.ConfigureForNodaTime(XmlSerializationSettings.DateTimeZoneProvider);
        }

        private static JsonSerializerSettings GetWriteSerializerSettings()
        {
            // Utc handling turns a local DateTime into UTC on write; for example, 10:00 local at
            // UTC+2 is written as 08:00Z.
            return new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc
            }.ConfigureForNodaTime(XmlSerializationSettings.DateTimeZoneProvider);
        }

        public static string SaveToJson(object value, bool serializeForBackend = false)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var settingsToUse = serializeForBackend ? SaveSettingsToBackend : SaveSettings;
            return JsonConvert.SerializeObject(value, settingsToUse);
        }

        public static JObject SaveToJObject(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // Uses the plain save settings even for data bound for the backend, and builds a new
            // serializer on each call.
            return JObject.FromObject(value, JsonSerializer.Create(SaveSettings));
        }

        public static T? ReadFromJson<T>(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // JSON text of null yields default(T), hence the nullable return type.
            return JsonConvert.DeserializeObject<T>(value, ReadSettings);
        }

        public static T? ReadFromJson<T>(JsonReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            // Reuses the single shared serializer and reads from the reader's current position;
            // the caller keeps ownership of the reader.
            return ReadSerializer.Deserialize<T>(reader);
        }

        public static T? ReadFromJObject<T>(JObject value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var serializer = JsonSerializer.CreateDefault(ReadSettings);
            return value.ToObject<T>(serializer);
        }

        public static T? ReadFromJToken<T>(JToken value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var serializer = JsonSerializer.CreateDefault(ReadSettings);
            return value.ToObject<T>(serializer);
        }
    }
}
