/*
 * String-keyed dictionary of loosely typed values whose JSON reading is handled by a nested
 * converter. Writing falls back to the serializer's default dictionary output because the
 * converter reports CanWrite as false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace GardeLor.App.Core.Model.Data
{
    [JsonConverter(typeof(Converter))]
    public class DataDictionary : Dictionary<string, object>
    {
        public DataDictionary()
        {
        }

        public DataDictionary(IDictionary<string, object> dictionary) : base(dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException(nameof(dictionary));
        }

        class Converter : JsonConverter
        {
            public override bool CanWrite => false;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (writer == null) throw new ArgumentNullException(nameof(writer));
                if (serializer == null) throw new ArgumentNullException(nameof(serializer));
                // The serializer does not call this while CanWrite is false, and calling it
                // directly always throws.
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader == null) throw new ArgumentNullException(nameof(reader));
                if (objectType == null) throw new ArgumentNullException(nameof(objectType));
                if (serializer == null) throw new ArgumentNullException(nameof(serializer));
                // The token must be a JSON object, or JObject.Load throws. The result is always a
                // ComplexObject, whatever objectType asks for, and each value is kept as its
                // JToken rather than converted to a .NET primitive, so {"a":1} yields key "a"
                // mapped to a JValue.
                JObject jObject = JObject.Load(reader);
                var res = new ComplexObject();
                foreach (var kvp in jObject)
                    res.Add(kvp.Key, kvp.Value);
                return res;
            }

            public override bool CanConvert(Type objectType)
            {
                if (objectType == null) throw new ArgumentNullException(nameof(objectType));
                return true;
            }
        }
    }
}
