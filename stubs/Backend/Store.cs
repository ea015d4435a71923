// Backend stand-in: the in-memory state (runtimes, users, tokens with versions and
// assets, records with files and history). Every access goes through one lock (Store.Sync).
using Newtonsoft.Json.Linq;
using NodaTime;

namespace GardeLor.Backend.Stub;

public sealed class RuntimeState
{
    public Guid Id { get; init; }
    public string StaticKey { get; set; }
    public string DynamicKey { get; set; }
    /// <summary>Last RuntimeInstance body received with a hello ping.</summary>
    public JObject Instance { get; set; }
    public Instant? LastPing { get; set; }
    public HashSet<Guid> Tokens { get; } = new();
    public HashSet<Guid> Users { get; } = new();
}

public sealed class UserState
{
    public Guid Id { get; init; }
    public string Email { get; init; }
    public string Name { get; set; }
    public Instant Confirmed { get; set; }
    public SubscriptionState Subscription { get; set; }
}

public sealed class SubscriptionState
{
    public Guid SubscriptionId { get; init; }
    public string Source { get; set; } = "Apple";
    public string SubscriptionType { get; set; } = "Yearly";
    public string AppleTransactionId { get; set; }
    public string AppleReceiptAsBase64 { get; set; }
}

public sealed class AssetState
{
    public Guid AssetId { get; init; }
    public byte[] Bytes { get; init; }
    public string ContentType { get; init; }
    public string Description { get; init; }
    public string CheckSum { get; init; }
    public Instant LastModified { get; init; }
}

/// <summary>A file served at an absolute CustomAsset URI (Runtime/GlobalAssets/{type}/{id}/{file}).</summary>
public sealed class GlobalAssetState
{
    public string Type { get; init; }
    public Guid AssetId { get; init; }
    public string FileId { get; init; }
    public byte[] Bytes { get; init; }
    public string ContentType { get; init; }
}

public sealed class TokenVersionState
{
    public int Major { get; init; }
    public int Minor { get; init; }
    public Instant LastUpdate { get; set; }
    public JObject Definition { get; init; }
    public string Text => $"{Major}.{Minor}";
}

public sealed class TokenState
{
    public Guid TokenId { get; init; }
    public string Name { get; init; }
    public string Author { get; init; }
    public string Description { get; init; }
    public Guid? OwnerUserId { get; init; }
    public bool IsDemo { get; init; }
    public bool IsDesigner { get; init; }
    /// <summary>Security id for link/QR install (also the demo and preview secid).</summary>
    public string SecurityId { get; init; }
    public bool TasksEnabled { get; init; }
    public bool CanForward { get; init; }
    public List<(string Email, string Name)> Recipients { get; } = new();
    /// <summary>Published versions, oldest first; the last is current.</summary>
    public List<TokenVersionState> Versions { get; } = new();
    public Dictionary<Guid, AssetState> Assets { get; } = new();

    public TokenVersionState Current => Versions[^1];

    public TokenVersionState FindVersion(string text)
        => Versions.FirstOrDefault(v => v.Text == Normalize(text));

    public static string Normalize(string version)
    {
        if (version == null) return null;
        var parts = version.Split('.');
        return parts.Length >= 2 && int.TryParse(parts[0], out var major) && int.TryParse(parts[1], out var minor)
            ? $"{major}.{minor}" : version;
    }
}

public sealed class HistoryEntry
{
    public Instant TimeStamp { get; init; }
    public string UserEmail { get; init; }
    public string UserId { get; init; }
    /// <summary>1 Created, 2 Assigned, 3 Completed (written as a number).</summary>
    public int Action { get; init; }
    public string Comment { get; init; }
}

public sealed class RecordState
{
    public Guid RecordId { get; init; }
    public Guid TokenId { get; init; }
    public string Version { get; set; }
    public int Revision { get; set; }
    public Guid? RuntimeInstanceId { get; set; }
    public Guid? CreatorRuntimeId { get; set; }
    /// <summary>The device that last forwarded (AssignToUser) the record.</summary>
    public Guid? ForwardedByRuntimeId { get; set; }
    /// <summary>"Record" or "Task".</summary>
    public string RecordType { get; set; } = "Record";
    public string Title { get; set; }
    public string AssignedToEmail { get; set; }
    public Instant ClientCreatedDate { get; set; }
    public Instant ClientModifiedDate { get; set; }
    public Instant ReceivedDate { get; set; }
    public Instant? ReceivedCompletedDate { get; set; }
    public Instant? CompletedDate { get; set; }
    /// <summary>The ServerDataRecord body exactly as last received; echoed back unchanged.</summary>
    public JObject Raw { get; set; }
    public Dictionary<Guid, byte[]> Files { get; } = new();
    public List<HistoryEntry> History { get; } = new();

    /// <summary>File ids the record's data refers to that have not been uploaded yet.</summary>
    public List<Guid> MissingFiles => RecordFiles.CollectFileIds(Raw).Where(id => !Files.ContainsKey(id)).ToList();
}

public sealed class Store
{
    public object Sync { get; } = new();
    public Dictionary<Guid, RuntimeState> Runtimes { get; } = new();
    public Dictionary<Guid, UserState> Users { get; } = new();
    public Dictionary<Guid, TokenState> Tokens { get; } = new();
    public Dictionary<Guid, RecordState> Records { get; } = new();
    public List<GlobalAssetState> GlobalAssets { get; } = new();
    public List<JObject> SystemMessages { get; } = new();
    /// <summary>How many devices one user account may be linked to (10108 beyond that).</summary>
    public int MaxDevicesPerUser { get; set; } = 5;
    /// <summary>Hello pings from older clients (RuntimeInstance.Version) get 10106; null accepts all.</summary>
    public Version MinClientVersion { get; set; }

    public IClock Clock { get; set; } = SystemClock.Instance;
    public Instant Now => Clock.GetCurrentInstant();

    public UserState FindUserByEmail(string email)
        => Users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
}

public static class RecordFiles
{
    /// <summary>
    /// File ids of a ServerDataRecord: SingleFile fields at the top level, in repeat groups at any
    /// depth, and their Meta.OriginalFile (as 003 DataFieldListExtension counts them).
    /// </summary>
    public static IEnumerable<Guid> CollectFileIds(JObject record)
    {
        var result = new List<Guid>();
        if (record?.Prop("Data") is JArray data) Collect(data, result);
        return result.Distinct();
    }

    private static void Collect(JArray fields, List<Guid> result)
    {
        foreach (var field in fields.OfType<JObject>())
        {
            var type = field.Str("Type");
            if (string.Equals(type, "SingleFile", StringComparison.OrdinalIgnoreCase))
                AddFile(field, result);
            else if (string.Equals(type, "RepeatGroup", StringComparison.OrdinalIgnoreCase)
                     && field.Prop("Values") is JArray items)
                foreach (var item in items.OfType<JArray>())
                    Collect(item, result);
        }
    }

    private static void AddFile(JObject field, List<Guid> result)
    {
        if (field.Guid("FileId") is { } id && id != Guid.Empty) result.Add(id);
        if ((field.Prop("Meta") as JObject)?.Prop("OriginalFile") is JObject original) AddFile(original, result);
    }
}
