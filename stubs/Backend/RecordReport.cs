// Backend stand-in: turns a stored record into report lines for the PDF (route 19),
// labelling each field with its brick's Label from the definition of the record's version.
using System.Text;
using Newtonsoft.Json.Linq;

namespace GardeLor.Backend.Stub;

public static class RecordReport
{
    public static IEnumerable<string> Lines(TokenState token, TokenVersionState version, RecordState record)
    {
        var labels = new Dictionary<string, string>(StringComparer.Ordinal);
        CollectLabels(version.Definition, labels);

        yield return $"Form: {token.Name} {version.Text} ({token.Author})";
        yield return $"Record: {record.RecordId:D}  type {record.RecordType}  revision {record.Revision}";
        yield return $"Created: {StubJson.Format(record.ClientCreatedDate)}  received: {StubJson.Format(record.ReceivedDate)}";
        yield return "Completed: " + (record.CompletedDate is { } c ? StubJson.Format(c) : "not yet");
        if (record.AssignedToEmail != null) yield return "Assigned to: " + record.AssignedToEmail;
        yield return "";
        foreach (var line in FieldLines(record.Raw.Prop("Data") as JArray, labels, 0)) yield return line;
    }

    private static IEnumerable<string> FieldLines(JArray fields, Dictionary<string, string> labels, int depth)
    {
        if (fields == null) yield break;
        var indent = new string(' ', depth * 4);
        foreach (var field in fields.OfType<JObject>())
        {
            var brickId = field.Str("BrickId") ?? "?";
            var label = labels.TryGetValue(brickId, out var l) && !string.IsNullOrWhiteSpace(l) ? l : brickId;
            var type = field.Str("Type") ?? "";
            if (type.Equals("RepeatGroup", StringComparison.OrdinalIgnoreCase) && field.Prop("Values") is JArray items)
            {
                yield return $"{indent}{label}: {items.Count} item(s)";
                var n = 0;
                foreach (var item in items.OfType<JArray>())
                {
                    yield return $"{indent}  #{++n}";
                    foreach (var line in FieldLines(item, labels, depth + 1)) yield return line;
                }
                continue;
            }
            yield return $"{indent}{label}: {Value(field, type)}";
        }
    }

    private static string Value(JObject field, string type)
    {
        switch (type.ToLowerInvariant())
        {
            case "singlefile":
                return $"{field.Str("FileName")} ({field.Str("ContentType")}, {field.Str("Size")} bytes)";
            case "gpsposition":
                return $"{field.Str("Latitude")}, {field.Str("Longitude")}";
            case "multistring":
                return field.Prop("Values") is JArray values ? string.Join(", ", values.Select(v => v.ToString())) : "";
            case "object":
                return field.Prop("Value")?.ToString(Newtonsoft.Json.Formatting.None) ?? "";
            default:
                var value = field.Prop("Value");
                return value == null || value.Type == JTokenType.Null ? "-" : value.ToString();
        }
    }

    private static void CollectLabels(JToken node, Dictionary<string, string> labels)
    {
        if (node is JObject obj)
        {
            if (obj.Str("BrickId") is { } id && obj.Str("Label") is { } label) labels.TryAdd(id, label);
            foreach (var p in obj.Properties()) CollectLabels(p.Value, labels);
        }
        else if (node is JArray array)
        {
            foreach (var item in array) CollectLabels(item, labels);
        }
    }

    /// <summary>An ASCII-only file name for Content-Disposition.</summary>
    public static string AsciiFileName(string title)
    {
        var sb = new StringBuilder();
        foreach (var c in title ?? "")
            sb.Append(c is >= ' ' and < (char)127 && c != '"' && c != '\\' ? c : '_');
        var name = sb.ToString().Trim();
        return name.Length == 0 ? "record" : name;
    }
}
