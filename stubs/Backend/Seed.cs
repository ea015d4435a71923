// Backend stand-in: loads the seed data (data/accounts.json, data/smaps/*.json and
// data/assets/*) into the Store. The files come from a directory or, by default, from the copies
// embedded in this assembly. Asset references in definitions ({"AssetId": …} without a CheckSum)
// are completed here with Size, MD5 CheckSum, ContentType and LastModified of the stored bytes.
using System.Reflection;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using NodaTime;

namespace GardeLor.Backend.Stub;

public interface ISeedSource
{
    IEnumerable<string> List(string folder);
    byte[] Read(string path);
}

public sealed class DirectorySeedSource : ISeedSource
{
    private readonly string root;
    public DirectorySeedSource(string root) => this.root = Path.GetFullPath(root);

    public IEnumerable<string> List(string folder)
    {
        var dir = Path.Combine(root, folder);
        return Directory.Exists(dir)
            ? Directory.GetFiles(dir).Select(f => folder + "/" + Path.GetFileName(f)).OrderBy(f => f, StringComparer.Ordinal)
            : Enumerable.Empty<string>();
    }

    public byte[] Read(string path) => File.ReadAllBytes(Path.Combine(root, path));
}

public sealed class EmbeddedSeedSource : ISeedSource
{
    private static readonly Assembly Assembly = typeof(EmbeddedSeedSource).Assembly;

    public IEnumerable<string> List(string folder)
        => Assembly.GetManifestResourceNames()
                   .Where(n => n.StartsWith("data/" + folder + "/", StringComparison.Ordinal))
                   .Select(n => n.Substring("data/".Length))
                   .OrderBy(n => n, StringComparer.Ordinal);

    public byte[] Read(string path)
    {
        using var stream = Assembly.GetManifestResourceStream("data/" + path)
                           ?? throw new FileNotFoundException("Seed resource not found", path);
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return memory.ToArray();
    }
}

public static class Seed
{
    public static void Load(Store store, ISeedSource source)
    {
        var accounts = (JObject)StubJson.Parse(ReadText(source, "accounts.json"));
        if (accounts.Int("MaxDevicesPerUser") is { } max) store.MaxDevicesPerUser = max;
        if (Version.TryParse(accounts.Str("MinClientVersion"), out var minClient)) store.MinClientVersion = minClient;

        foreach (var user in accounts.Prop("Users")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
        {
            var state = new UserState
            {
                Id = user.Guid("UserId") ?? throw new InvalidDataException("user without UserId"),
                Email = user.Str("Email"),
                Name = user.Str("Name"),
                Confirmed = user.Instant("ConfirmedDate") ?? store.Now,
            };
            if (user.Prop("Subscription") is JObject sub)
                state.Subscription = new SubscriptionState
                {
                    SubscriptionId = sub.Guid("SubscriptionId") ?? Guid.NewGuid(),
                    Source = sub.Str("Source") ?? "Apple",
                    SubscriptionType = sub.Str("SubscriptionType") ?? "Yearly",
                    AppleTransactionId = sub.Str("AppleTransactionId"),
                };
            store.Users[state.Id] = state;
        }

        foreach (var message in accounts.Prop("SystemMessages")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            store.SystemMessages.Add(message);

        foreach (var file in source.List("smaps").Where(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase)))
            LoadToken(store, source, (JObject)StubJson.Parse(ReadText(source, file)), file);
    }

    private static void LoadToken(Store store, ISeedSource source, JObject json, string file)
    {
        var ownerEmail = json.Str("OwnerEmail");
        var owner = ownerEmail == null ? null : store.FindUserByEmail(ownerEmail)
                    ?? throw new InvalidDataException($"{file}: unknown owner {ownerEmail}");
        var tasks = json.Prop("Tasks") as JObject;
        var token = new TokenState
        {
            TokenId = json.Guid("TokenId") ?? throw new InvalidDataException($"{file}: TokenId missing"),
            Name = json.Str("Name"),
            Author = json.Str("Author"),
            Description = json.Str("Description"),
            OwnerUserId = owner?.Id,
            IsDemo = json.Prop("IsDemo")?.Value<bool>() ?? false,
            IsDesigner = json.Prop("IsDesigner")?.Value<bool>() ?? false,
            SecurityId = json.Str("SecurityId") ?? Guid.NewGuid().ToString("N"),
            TasksEnabled = tasks?.Prop("Enabled")?.Value<bool>() ?? false,
            CanForward = tasks?.Prop("CanForward")?.Value<bool>() ?? false,
        };
        foreach (var r in tasks?.Prop("Recipients")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            token.Recipients.Add((r.Str("Email"), r.Str("Name")));

        foreach (var asset in json.Prop("Assets")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
        {
            var bytes = source.Read("assets/" + asset.Str("File"));
            var state = new AssetState
            {
                AssetId = asset.Guid("AssetId") ?? throw new InvalidDataException($"{file}: asset without AssetId"),
                Bytes = bytes,
                ContentType = asset.Str("ContentType") ?? "application/octet-stream",
                Description = asset.Str("Description"),
                CheckSum = Md5Hex(bytes),
                LastModified = asset.Instant("LastModified") ?? Instant.FromUtc(2024, 1, 1, 0, 0),
            };
            token.Assets[state.AssetId] = state;
        }

        foreach (var global in json.Prop("GlobalAssets")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            store.GlobalAssets.Add(new GlobalAssetState
            {
                Type = global.Str("Type"),
                AssetId = global.Guid("AssetId") ?? throw new InvalidDataException($"{file}: global asset without AssetId"),
                FileId = global.Str("FileId"),
                Bytes = source.Read("assets/" + global.Str("File")),
                ContentType = global.Str("ContentType") ?? "application/octet-stream",
            });

        foreach (var version in json.Prop("Versions")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
        {
            var parts = (version.Str("Version") ?? "1.0").Split('.');
            var definition = (JObject)version.Prop("Definition");
            CompleteAssets(definition, token);
            token.Versions.Add(new TokenVersionState
            {
                Major = int.Parse(parts[0]),
                Minor = int.Parse(parts[1]),
                LastUpdate = version.Instant("LastUpdate") ?? store.Now,
                Definition = definition,
            });
        }
        if (token.Versions.Count == 0) throw new InvalidDataException($"{file}: no versions");
        store.Tokens[token.TokenId] = token;

        foreach (var record in json.Prop("Records")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            LoadRecord(store, token, owner, record);
    }

    private static void LoadRecord(Store store, TokenState token, UserState owner, JObject json)
    {
        var created = json.Instant("ClientCreatedDate") ?? store.Now;
        var title = json.Str("Title");
        var revision = json.Int("Revision") ?? 1;
        var raw = new JObject
        {
            ["ClientCreatedDate"] = StubJson.Format(created),
            ["ClientModifiedDate"] = StubJson.Format(created),
            ["Title"] = title,
            ["Revision"] = revision,
            ["Meta"] = new JObject(),
            ["Data"] = json.Prop("Data")?.DeepClone() ?? new JArray(),
        };
        var record = new RecordState
        {
            RecordId = json.Guid("RecordId") ?? Guid.NewGuid(),
            TokenId = token.TokenId,
            Version = TokenState.Normalize(json.Str("Version")) ?? token.Current.Text,
            Revision = revision,
            RecordType = json.Str("RecordType") ?? "Record",
            Title = title,
            AssignedToEmail = json.Str("AssignedTo"),
            ClientCreatedDate = created,
            ClientModifiedDate = created,
            ReceivedDate = created,
            Raw = raw,
        };
        record.History.Add(new HistoryEntry
        {
            TimeStamp = created, UserEmail = owner?.Email, UserId = owner?.Id.ToString(), Action = 1,
        });
        if (record.AssignedToEmail != null)
            record.History.Add(new HistoryEntry
            {
                TimeStamp = created, UserEmail = record.AssignedToEmail,
                UserId = store.FindUserByEmail(record.AssignedToEmail)?.Id.ToString(), Action = 2,
                Comment = json.Str("Comment"),
            });
        store.Records[record.RecordId] = record;
    }

    /// <summary>Fills every {"AssetId": …} object of a definition that lacks a CheckSum from the token's assets.</summary>
    private static void CompleteAssets(JToken node, TokenState token)
    {
        if (node is JObject obj)
        {
            if (obj.Guid("AssetId") is { } id && obj.Prop("CheckSum") == null)
            {
                if (!token.Assets.TryGetValue(id, out var asset))
                    throw new InvalidDataException($"token {token.TokenId:N}: unknown asset {id}");
                obj["Size"] = asset.Bytes.Length;
                obj["CheckSum"] = asset.CheckSum;
                obj["ContentType"] = asset.ContentType;
                obj["LastModified"] = StubJson.Format(asset.LastModified);
                obj["Description"] ??= asset.Description;
            }
            foreach (var property in obj.Properties()) CompleteAssets(property.Value, token);
        }
        else if (node is JArray array)
        {
            foreach (var item in array) CompleteAssets(item, token);
        }
    }

    public static string Md5Hex(byte[] bytes) => Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();

    private static string ReadText(ISeedSource source, string path)
        => System.Text.Encoding.UTF8.GetString(source.Read(path)).TrimStart('\uFEFF');
}
