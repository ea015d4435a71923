// Backend stand-in: JSON conventions shared with the GardeLor client.
// Newtonsoft with NodaTime (Instants end in "Z"), PascalCase names, nulls included, Guids in "D" format.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using NodaTime.Text;

namespace GardeLor.Backend.Stub;

public static class StubJson
{
    public static readonly JsonSerializerSettings Settings = CreateSettings();

    private static JsonSerializerSettings CreateSettings()
    {
        var settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Include,
            Formatting = Formatting.None,
        };
        settings.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
        return settings;
    }

    public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);

    public static JToken FromObject(object value) => JToken.FromObject(value, JsonSerializer.Create(Settings));

    /// <summary>Parses text without turning date-like strings into DateTime (keeps them verbatim).</summary>
    public static JToken Parse(string text)
    {
        using var stringReader = new StringReader(text);
        using var reader = new JsonTextReader(stringReader) { DateParseHandling = DateParseHandling.None };
        return JToken.Load(reader);
    }

    public static JToken Prop(this JObject obj, string name)
        => obj?.GetValue(name, StringComparison.OrdinalIgnoreCase);

    public static string Str(this JObject obj, string name)
    {
        var token = obj.Prop(name);
        return token == null || token.Type == JTokenType.Null ? null : token.ToString();
    }

    public static int? Int(this JObject obj, string name)
    {
        var token = obj.Prop(name);
        if (token == null || token.Type == JTokenType.Null) return null;
        if (token.Type == JTokenType.Integer) return token.Value<int>();
        return int.TryParse(token.ToString(), out var i) ? i : null;
    }

    public static Guid? Guid(this JObject obj, string name)
        => System.Guid.TryParse(obj.Str(name), out var g) ? g : null;

    /// <summary>Reads an Instant written the client's way ("…Z"); also accepts any ISO offset form.</summary>
    public static Instant? Instant(this JObject obj, string name) => ParseInstant(obj.Str(name));

    public static Instant? ParseInstant(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var result = InstantPattern.ExtendedIso.Parse(text);
        if (result.Success) return result.Value;
        if (DateTimeOffset.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal, out var dto))
            return NodaTime.Instant.FromDateTimeOffset(dto);
        return null;
    }

    public static string Format(Instant instant) => InstantPattern.ExtendedIso.Format(instant);
}
