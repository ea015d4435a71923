// Backend stand-in: every route the GardeLor client calls, relative to
// "/backend/v1/", plus custom asset URIs, a store-link page and two helper routes under "/_stub".
// State lives in the Store; each handler takes its lock, so the stand-in does the real work.
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json.Linq;
using NodaTime;

namespace GardeLor.Backend.Stub;

public enum Auth
{
    /// <summary>InstanceId plus a SecurityKey equal to sha384hex(DynamicKey + StaticKey), else 10207.</summary>
    Key,
    /// <summary>InstanceId only (RegisterStatic arrives with a stale key; a replayed file PUT has no body).</summary>
    Instance,
    /// <summary>No headers needed (store-link pages).</summary>
    None,
}

public sealed class Call
{
    public HttpContext Http { get; init; }
    public Guid InstanceId { get; init; }
    public RuntimeState Runtime { get; set; }

    public string Route(string name) => Http.GetRouteValue(name) as string ?? "";
    public Guid RouteGuid(string name) => Guid.Parse(Route(name));

    public async Task<JObject> JsonAsync(bool required = true)
    {
        using var reader = new StreamReader(Http.Request.Body, Encoding.UTF8);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
        {
            if (required) throw new ApiException(ErrorCodes.DataValidation, "A JSON body is required.");
            return new JObject();
        }
        try
        {
            return StubJson.Parse(text) as JObject
                   ?? throw new ApiException(ErrorCodes.DataValidation, "The body must be a JSON object.");
        }
        catch (Newtonsoft.Json.JsonException e)
        {
            if (!required) return new JObject();
            throw new ApiException(ErrorCodes.DataValidation, "The body is not valid JSON: " + e.Message);
        }
    }

    public async Task<byte[]> BytesAsync()
    {
        using var memory = new MemoryStream();
        await Http.Request.Body.CopyToAsync(memory);
        return memory.ToArray();
    }
}

public sealed class BackendApi
{
    public const string ApiPrefix = "/backend/v1";
    private readonly Store store;

    public BackendApi(Store store) => this.store = store;

    public Store Store => store;

    // ---------------------------------------------------------------- wiring

    public void Map(WebApplication app)
    {
        app.Use(async (context, next) =>
        {
            try
            {
                await next();
            }
            catch (ApiException e)
            {
                if (context.Response.HasStarted) throw;
                context.Response.Clear();
                context.Response.StatusCode = e.StatusCode;
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(e.ToBody().ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception e) when (!context.Response.HasStarted)
            {
                context.Response.Clear();
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/plain; charset=utf-8";
                await context.Response.WriteAsync("Backend stand-in failure: " + e.Message);
            }
        });

        var api = app.MapGroup(ApiPrefix);
        const string tok = "{tok:guid}";
        const string ver = "{ver:regex(^\\d+\\.\\d+$)}";
        const string rec = "{rec:guid}";

        Route(api, "PUT", "Runtime", Auth.Key, HelloPingAsync);                                           // 1
        Route(api, "PUT", "Runtime/RegisterStatic", Auth.Instance, RegisterStaticAsync);                  // 2
        Route(api, "POST", "Runtime/Tokens", Auth.Key, RegisterTokenAsync);                               // 3
        Route(api, "GET", $"Runtime/Tokens/{tok}", Auth.Key, c => Sync(() => GetPackage(c, null)));       // 4
        Route(api, "DELETE", $"Runtime/Tokens/{tok}", Auth.Key, c => Sync(() => UninstallToken(c)));      // 5
        Route(api, "GET", $"Runtime/Tokens/{tok}/{ver}", Auth.Key, c => Sync(() => GetPackage(c, c.Route("ver")))); // 6
        Route(api, "GET", $"Runtime/Tokens/{tok}/Assets/{{asset:guid}}", Auth.Key, c => Sync(() => GetAsset(c)));  // 7
        Route(api, "GET", $"Runtime/Tokens/{tok}/Data", Auth.Key, c => Sync(() => ListRecords(c)));        // 8
        Route(api, "GET", $"Runtime/Tokens/{tok}/Tasks/Users", Auth.Key, c => Sync(() => TaskRecipients(c))); // 9
        Route(api, "POST", $"Runtime/Tokens/{tok}/{ver}/Data", Auth.Key, CreateRecordAsync);              // 10
        Route(api, "GET", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}", Auth.Key, c => Sync(() => LoadRecord(c)));   // 11
        Route(api, "PUT", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}", Auth.Key, UpdateRecordAsync);         // 12
        Route(api, "DELETE", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}", Auth.Key, c => Sync(() => DeleteRecord(c))); // 13
        Route(api, "GET", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}/State", Auth.Key, c => Sync(() => GetState(c)));  // 14
        Route(api, "PUT", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}/State", Auth.Key, ChangeStateAsync);    // 15
        Route(api, "POST", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}/Commit", Auth.Key, CommitAsync);       // 16
        Route(api, "PUT", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}/Files/{{file:guid}}", Auth.Instance, UploadFileAsync); // 17
        Route(api, "GET", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}/Files/{{file:guid}}", Auth.Key, c => Sync(() => DownloadFile(c))); // 18
        Route(api, "GET", $"Runtime/Tokens/{tok}/{ver}/Data/{rec}.pdf", Auth.Key, c => Sync(() => Pdf(c)));  // 19
        Route(api, "GET", "Runtime/DemoTokens", Auth.Key, c => Sync(() => DemoTokens(c)));                // 20
        Route(api, "GET", $"Runtime/DemoTokens/{tok}/Assets/{{asset:guid}}/{{secid}}", Auth.Key, c => Sync(() => DemoAsset(c))); // 21
        Route(api, "GET", $"Runtime/PreviewToken/{tok}/{{secid?}}", Auth.Key, c => Sync(() => StorePage(c))); // 22
        Route(api, "DELETE", "Runtime/User/{user:guid}", Auth.Key, c => Sync(() => UnregisterUser(c)));    // 23
        Route(api, "GET", "Runtime/User/{user:guid}/Tokens", Auth.Key, c => Sync(() => UserTokens(c)));    // 24
        Route(api, "POST", "Runtime/User/StartRegister", Auth.Key, StartRegisterAsync);                    // 25
        Route(api, "POST", "Runtime/User/ViaPurchase", Auth.Key, ViaPurchaseAsync);                        // 26
        Route(api, "POST", "Runtime/User/{user:guid}/Subscription", Auth.Key, CreateSubscriptionAsync);    // 27
        Route(api, "GET", "Runtime/User/{user:guid}/Subscription", Auth.Key, c => Sync(() => GetSubscription(c))); // 28
        // Custom asset URIs (CustomAsset.AssetUri, e.g. DataRecordSelect data sets).
        Route(api, "GET", "Runtime/GlobalAssets/{type}/{asset:guid}/{fileId}", Auth.Key, c => Sync(() => GlobalAsset(c)));
        // Store links: any path on the backend's scheme/host/port; GET gives a StorePageResult.
        Route(app, "GET", $"/Install/{tok}/{{secid?}}", Auth.None, c => Sync(() => StorePage(c)));
        Route(app, "GET", $"/Portal/StoreDevice/{tok}/{{secid?}}", Auth.None, c => Sync(() => StorePage(c)));
        // Helpers for manual testing.
        Route(app, "GET", "/_stub/state", Auth.None, c => Sync(() => StateSummary()));
        Route(app, "POST", $"/_stub/tokens/{tok}/touch", Auth.None, c => Sync(() => TouchToken(c)));
        Route(app, "POST", $"/_stub/tokens/{tok}/revoke", Auth.None, c => Sync(() => RevokeToken(c)));
    }

    private void Route(IEndpointRouteBuilder builder, string method, string pattern, Auth auth, Func<Call, Task<IResult>> handler)
    {
        // Cast to a Delegate: a plain HttpContext lambda would bind as a RequestDelegate and drop the IResult.
        Func<HttpContext, Task<IResult>> endpoint = http => handler(Authenticate(http, auth));
        builder.MapMethods(pattern, new[] { method }, (Delegate)endpoint);
    }

    private Task<IResult> Sync(Func<IResult> body)
    {
        lock (store.Sync) return Task.FromResult(body());
    }

    private Call Authenticate(HttpContext http, Auth auth)
    {
        var hasId = Guid.TryParse(http.Request.Headers["InstanceId"].ToString(), out var instanceId);
        if (!hasId && auth != Auth.None)
            throw new ApiException(ErrorCodes.InvalidCommunicationSecurityKey, "The InstanceId header is missing.");
        lock (store.Sync)
        {
            store.Runtimes.TryGetValue(instanceId, out var runtime);
            if (auth == Auth.Key)
            {
                var sent = http.Request.Headers["SecurityKey"].ToString();
                if (runtime?.StaticKey == null || runtime.DynamicKey == null
                    || !string.Equals(sent, SecurityKey(runtime), StringComparison.OrdinalIgnoreCase))
                    throw new ApiException(ErrorCodes.MissingStaticKey, "Static key missing or outdated; register a new one.");
            }
            return new Call { Http = http, InstanceId = instanceId, Runtime = runtime };
        }
    }

    public static string SecurityKey(RuntimeState runtime)
        => Convert.ToHexString(SHA384.HashData(Encoding.UTF8.GetBytes(runtime.DynamicKey + runtime.StaticKey))).ToLowerInvariant();

    private static IResult Json(object value)
        => Results.Content(value is JToken token ? token.ToString(Newtonsoft.Json.Formatting.None) : StubJson.Serialize(value),
                           "application/json; charset=utf-8");

    private static IResult NoContent() => Results.Content("{}", "application/json; charset=utf-8");

    // ---------------------------------------------------------------- runtime and keys

    private async Task<IResult> RegisterStaticAsync(Call call)
    {
        var body = await call.JsonAsync();
        var staticKey = body.Str("StaticKey");
        if (string.IsNullOrEmpty(staticKey)) throw new ApiException(ErrorCodes.DataValidation, "StaticKey is required.");
        lock (store.Sync)
        {
            if (!store.Runtimes.TryGetValue(call.InstanceId, out var runtime))
                store.Runtimes[call.InstanceId] = runtime = new RuntimeState { Id = call.InstanceId };
            runtime.StaticKey = staticKey;
            runtime.DynamicKey = NewKey();
            return Json(new JObject { ["DynamicKey"] = runtime.DynamicKey });
        }
    }

    private async Task<IResult> HelloPingAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var runtime = call.Runtime;
            if (store.MinClientVersion != null && Version.TryParse(body.Str("Version"), out var clientVersion)
                && clientVersion < store.MinClientVersion)
                throw new ApiException(ErrorCodes.ClientOutDated, $"Client {clientVersion} is older than {store.MinClientVersion}.");
            runtime.Instance = body;
            runtime.LastPing = store.Now;
            var active = new JArray(runtime.Tokens.Where(store.Tokens.ContainsKey)
                                           .Select(id => BackendToken(store.Tokens[id], null, runtime)));
            var links = new JArray(runtime.Users.Where(store.Users.ContainsKey).Select(id => UserLink(store.Users[id])));
            var messages = new JArray(store.SystemMessages.Where(m => IsShown(m, store.Now)).Select(m => m.DeepClone()));
            return Json(new JObject
            {
                ["ActiveToken"] = active,
                ["UserLinks"] = links,
                ["SystemMessages"] = messages,
                ["DynamicKeyExchange"] = new JObject { ["DynamicKey"] = runtime.DynamicKey },
            });
        }
    }

    private static bool IsShown(JObject message, Instant now)
        => (message.Instant("ShowFrom") ?? Instant.MinValue) <= now && now <= (message.Instant("ShowTo") ?? Instant.MaxValue);

    private static JObject UserLink(UserState user) => new()
    {
        ["UserId"] = user.Id,
        ["Email"] = user.Email,
        ["ConfirmedDate"] = StubJson.Format(user.Confirmed),
        ["RegistrationRequestValidToDate"] = null,
        ["IsPending"] = false,
        ["HasSubscription"] = user.Subscription != null,
    };

    private static string NewKey() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(48));

    // ---------------------------------------------------------------- tokens

    private TokenState Token(Guid id)
        => store.Tokens.TryGetValue(id, out var token) ? token : throw new ApiException(ErrorCodes.InvalidToken, "Unknown token.");

    private TokenState RegisteredToken(Call call)
    {
        var token = Token(call.RouteGuid("tok"));
        if (!call.Runtime.Tokens.Contains(token.TokenId))
            throw new ApiException(ErrorCodes.TokenNotInRuntimeInstance, "The token is not registered on this device.");
        return token;
    }

    private UserState Owner(TokenState token)
        => token.OwnerUserId is { } id && store.Users.TryGetValue(id, out var user) ? user : null;

    private static Guid LogoId(TokenVersionState version)
        => ((version.Definition.Prop("Manifest") as JObject)?.Prop("Logo") as JObject)?.Guid("AssetId") ?? Guid.Empty;

    private JObject TokenDescriptor(TokenState token, TokenVersionState version)
    {
        version ??= token.Current;
        var owner = Owner(token);
        return new JObject
        {
            ["TokenId"] = token.TokenId,
            ["Name"] = token.Name,
            ["Author"] = token.Author,
            ["Description"] = token.Description,
            ["Version"] = token.IsDesigner ? null : version.Text,
            ["LastUpdate"] = StubJson.Format(version.LastUpdate),
            ["LogoId"] = LogoId(version),
            ["IsDesignerToken"] = token.IsDesigner,
            ["UserId"] = owner?.Id,
            ["UserEmail"] = owner?.Email,
        };
    }

    private JObject BackendToken(TokenState token, TokenVersionState version, RuntimeState runtime)
    {
        var descriptor = TokenDescriptor(token, version);
        descriptor["OpenTasksCount"] = runtime == null ? 0 : OpenTasks(token, runtime);
        descriptor["FeaturePermissions"] = new JObject { ["Tasks"] = new JObject { ["CanForward"] = token.CanForward } };
        return descriptor;
    }

    private HashSet<string> LinkedEmails(RuntimeState runtime)
        => runtime.Users.Where(store.Users.ContainsKey).Select(id => store.Users[id].Email)
                  .ToHashSet(StringComparer.OrdinalIgnoreCase);

    private int OpenTasks(TokenState token, RuntimeState runtime)
    {
        var emails = LinkedEmails(runtime);
        return store.Records.Values.Count(r => r.TokenId == token.TokenId && r.RecordType == "Task" && r.CompletedDate == null
            && (r.RuntimeInstanceId == runtime.Id
                || (r.RuntimeInstanceId == null && (r.AssignedToEmail == null || emails.Contains(r.AssignedToEmail)))));
    }

    private bool OwnerLinked(TokenState token, RuntimeState runtime)
        => runtime != null && token.OwnerUserId is { } owner && runtime.Users.Contains(owner);

    private async Task<IResult> RegisterTokenAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var token = Token(body.Guid("TokenId") ?? throw new ApiException(ErrorCodes.InvalidToken, "TokenId is missing."));
            var secId = body.Str("SecId") ?? "";
            var allowed = secId.Length == 0 ? OwnerLinked(token, call.Runtime) : secId == token.SecurityId;
            if (!allowed) throw new ApiException(ErrorCodes.InvalidSecurityCode, "The security code is not valid for this form.");
            call.Runtime.Tokens.Add(token.TokenId);
            return NoContent();
        }
    }

    private IResult UninstallToken(Call call)
    {
        // Idempotent: a token this device no longer holds (licence gone) is removed "anyway", as the app's dialog offers.
        call.Runtime.Tokens.Remove(call.RouteGuid("tok"));
        return NoContent();
    }

    private IResult GetPackage(Call call, string versionText)
    {
        var token = RegisteredToken(call);
        var version = versionText == null ? token.Current
            : token.FindVersion(versionText) ?? throw new ApiException(ErrorCodes.SmapVersionIsDeleted, $"Version {versionText} does not exist.");
        var package = new JObject
        {
            ["Token"] = BackendToken(token, version, call.Runtime),
            ["Definition"] = version.Definition,
        };
        var text = package.ToString(Newtonsoft.Json.Formatting.None).Replace("{{BASE}}", BaseUrl(call.Http));
        return Results.Content(text, "application/json; charset=utf-8");
    }

    private static string BaseUrl(HttpContext http) => $"{http.Request.Scheme}://{http.Request.Host}{ApiPrefix}/";

    private IResult GetAsset(Call call)
    {
        // Not limited to registered tokens: the install list shows logos (LogoId) before registration.
        var token = Token(call.RouteGuid("tok"));
        if (!token.Assets.TryGetValue(call.RouteGuid("asset"), out var asset))
            throw new ApiException(ErrorCodes.ResourceNotFound, "Unknown asset.");
        return Results.Bytes(asset.Bytes, asset.ContentType);
    }

    private IResult DemoTokens(Call call)
        => Json(new JObject
        {
            ["Tokens"] = new JArray(store.Tokens.Values.Where(t => t.IsDemo).OrderBy(t => t.Name).Select(t =>
            {
                var descriptor = TokenDescriptor(t, null);
                descriptor["SecurityId"] = t.SecurityId;
                return descriptor;
            })),
        });

    private IResult DemoAsset(Call call)
    {
        var token = Token(call.RouteGuid("tok"));
        if (!token.IsDemo || call.Route("secid") != token.SecurityId)
            throw new ApiException(ErrorCodes.InvalidSecurityCode, "The security code is not valid for this demo.");
        return GetAsset(call);
    }

    private IResult StorePage(Call call)
    {
        var token = Token(call.RouteGuid("tok"));
        var secId = call.Route("secid");
        var allowed = secId.Length == 0 ? OwnerLinked(token, call.Runtime) : secId == token.SecurityId;
        if (!allowed) throw new ApiException(ErrorCodes.InvalidSecurityCode, "The security code is not valid for this form.");
        return Json(new JObject
        {
            ["TokenId"] = token.TokenId,
            ["SecurityId"] = token.SecurityId,
            ["SmapName"] = token.Name,
            ["Publisher"] = token.Author,
            ["Description"] = token.Description,
            ["UserEmail"] = Owner(token)?.Email,
            ["MinRuntimeVersion"] = "1.0.0.0",
            ["IsEditVersion"] = token.IsDesigner,
        });
    }

    private IResult TaskRecipients(Call call)
    {
        var token = RegisteredToken(call);
        if (!token.TasksEnabled) throw new ApiException(ErrorCodes.InsufficientPermissions, "Tasks are not enabled for this form.");
        return Json(new JObject
        {
            ["Users"] = new JArray(token.Recipients.Select(r => new JObject { ["Email"] = r.Email, ["Name"] = r.Name })),
        });
    }

    private IResult GlobalAsset(Call call)
    {
        var assetId = call.RouteGuid("asset");
        var asset = store.GlobalAssets.FirstOrDefault(a => a.AssetId == assetId
                        && string.Equals(a.Type, call.Route("type"), StringComparison.OrdinalIgnoreCase)
                        && a.FileId == call.Route("fileId"))
                    ?? throw new ApiException(ErrorCodes.ResourceNotFound, "Unknown asset.");
        return Results.Bytes(asset.Bytes, asset.ContentType);
    }

    // ---------------------------------------------------------------- records

    private (TokenState Token, TokenVersionState Version) TokenAndVersion(Call call)
    {
        var token = RegisteredToken(call);
        var version = token.FindVersion(call.Route("ver"))
                      ?? throw new ApiException(ErrorCodes.SmapVersionIsDeleted, $"Version {call.Route("ver")} does not exist.");
        return (token, version);
    }

    private RecordState Record(Call call, TokenState token)
    {
        if (!store.Records.TryGetValue(call.RouteGuid("rec"), out var record))
            throw new ApiException(ErrorCodes.ServerDataRecordNotFound, "The record does not exist on the server.");
        if (record.TokenId != token.TokenId)
            throw ApiException.Forbidden("WrongToken", "The record belongs to another form.");
        return record;
    }

    private static void EnsureOpen(RecordState record)
    {
        if (record.CompletedDate != null) throw ApiException.Forbidden("Readonly", "The record is completed and read-only.");
    }

    private static void EnsureHeldBy(RecordState record, Call call)
    {
        if (record.RuntimeInstanceId != call.InstanceId)
            throw ApiException.Forbidden("WrongRuntime", "The record is held by another device.");
    }

    private static void EnsureRevision(RecordState record, int? revision)
    {
        if (revision != record.Revision)
            throw ApiException.Forbidden("WrongRevision", $"Revision {revision} is stale; the server has {record.Revision}.");
    }

    private (string Email, string Id) CurrentUser(Call call)
    {
        var user = call.Runtime.Users.Where(store.Users.ContainsKey).Select(id => store.Users[id]).FirstOrDefault();
        return (user?.Email, user?.Id.ToString());
    }

    private static JArray RequireData(JObject body)
        => body.Prop("Data") as JArray ?? throw new ApiException(ErrorCodes.DataValidation, "The record needs a Data array.");

    private JObject StateJson(RecordState record) => (JObject)StubJson.FromObject(new
    {
        record.RecordId,
        record.Revision,
        record.RuntimeInstanceId,
        record.RecordType,
        record.Title,
        record.Version,
        record.ClientCreatedDate,
        record.ClientModifiedDate,
        record.ReceivedDate,
        record.ReceivedCompletedDate,
        record.CompletedDate,
        record.MissingFiles,
        History = record.History,
    });

    private async Task<IResult> CreateRecordAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var (token, version) = TokenAndVersion(call);
            if (token.IsDesigner) throw new ApiException(ErrorCodes.InvalidTokenType, "Preview forms cannot send records.");
            RequireData(body);
            var now = store.Now;
            var user = CurrentUser(call);
            var record = new RecordState
            {
                RecordId = Guid.NewGuid(),
                TokenId = token.TokenId,
                Version = version.Text,
                Revision = 1,
                RuntimeInstanceId = call.InstanceId,
                CreatorRuntimeId = call.InstanceId,
                Title = body.Str("Title"),
                ClientCreatedDate = body.Instant("ClientCreatedDate") ?? now,
                ClientModifiedDate = body.Instant("ClientModifiedDate") ?? now,
                ReceivedDate = now,
                Raw = body,
            };
            record.History.Add(new HistoryEntry { TimeStamp = now, UserEmail = user.Email, UserId = user.Id, Action = 1 });
            store.Records[record.RecordId] = record;
            return Json(StateJson(record));
        }
    }

    private IResult LoadRecord(Call call)
    {
        var (token, _) = TokenAndVersion(call);
        return Json(Record(call, token).Raw);
    }

    private async Task<IResult> UpdateRecordAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var (token, version) = TokenAndVersion(call);
            var record = Record(call, token);
            EnsureOpen(record);
            EnsureHeldBy(record, call);
            EnsureRevision(record, body.Int("Revision"));
            RequireData(body);
            record.Raw = body;
            record.Revision++;
            record.Version = version.Text;
            record.Title = body.Str("Title") ?? record.Title;
            record.ClientModifiedDate = body.Instant("ClientModifiedDate") ?? store.Now;
            return Json(StateJson(record));
        }
    }

    private IResult DeleteRecord(Call call)
    {
        var (token, _) = TokenAndVersion(call);
        var record = Record(call, token);
        EnsureOpen(record);
        if (record.RuntimeInstanceId != null) EnsureHeldBy(record, call);
        else if (record.CreatorRuntimeId != call.InstanceId)
            throw ApiException.Forbidden("WrongRuntime", "Only the creating device can delete an unheld record.");
        store.Records.Remove(record.RecordId);
        return NoContent();
    }

    private IResult GetState(Call call)
    {
        var (token, _) = TokenAndVersion(call);
        return Json(StateJson(Record(call, token)));
    }

    private IResult ListRecords(Call call)
    {
        var token = RegisteredToken(call);
        var emails = LinkedEmails(call.Runtime);
        // Open records only: a completed one is done on the server, and the app keeps its own copy until cleared.
        var records = store.Records.Values.Where(r => r.TokenId == token.TokenId && r.CompletedDate == null
                && (r.RuntimeInstanceId == call.InstanceId || r.CreatorRuntimeId == call.InstanceId
                    || (r.RecordType == "Task" && r.RuntimeInstanceId == null
                        && (r.AssignedToEmail == null || emails.Contains(r.AssignedToEmail)))))
            .OrderBy(r => r.ReceivedDate);
        return Json(new JObject { ["Records"] = new JArray(records.Select(StateJson)) });
    }

    private async Task<IResult> ChangeStateAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var (token, _) = TokenAndVersion(call);
            var record = Record(call, token);
            var action = body.Str("Action");
            var revision = body.Int("Revision");
            switch (action)
            {
                case "MarkForRuntime":
                    EnsureOpen(record);
                    EnsureRevision(record, revision);
                    if (record.RuntimeInstanceId != null) EnsureHeldBy(record, call);
                    if (record.AssignedToEmail != null && !LinkedEmails(call.Runtime).Contains(record.AssignedToEmail)
                        && record.CreatorRuntimeId != call.InstanceId)
                        throw ApiException.Forbidden("WrongRuntime", "The task is assigned to another user.");
                    record.RuntimeInstanceId = call.InstanceId;
                    break;

                case "RemoveFromRuntime":
                    EnsureRevision(record, revision);
                    if (record.RuntimeInstanceId != null) EnsureHeldBy(record, call);
                    record.RuntimeInstanceId = null;
                    break;

                case "AssignToUser":
                    var email = body.Str("UserEmail");
                    if (string.IsNullOrWhiteSpace(email)) throw new ApiException(ErrorCodes.DataValidation, "UserEmail is required.");
                    if (!token.TasksEnabled) throw new ApiException(ErrorCodes.InsufficientPermissions, "Tasks are not enabled for this form.");
                    EnsureOpen(record);
                    EnsureRevision(record, revision);
                    EnsureHeldBy(record, call);
                    var isRecipient = token.Recipients.Any(r => string.Equals(r.Email, email, StringComparison.OrdinalIgnoreCase))
                                      || string.Equals(Owner(token)?.Email, email, StringComparison.OrdinalIgnoreCase);
                    if (!isRecipient) throw new ApiException(ErrorCodes.UserNotFound, $"{email} is not a recipient of this form.");
                    record.RecordType = "Task";
                    record.AssignedToEmail = email;
                    record.RuntimeInstanceId = null;
                    record.ForwardedByRuntimeId = call.InstanceId;
                    record.Revision++;
                    record.History.Add(new HistoryEntry
                    {
                        TimeStamp = store.Now, UserEmail = email, UserId = store.FindUserByEmail(email)?.Id.ToString(),
                        Action = 2, Comment = body.Str("Comment"),
                    });
                    break;

                default:
                    throw new ApiException(ErrorCodes.DataValidation, $"Unknown Action '{action}'.");
            }
            return Json(StateJson(record));
        }
    }

    private async Task<IResult> CommitAsync(Call call)
    {
        // The client's commit body is not settled ({SendDate, Revision} in the model), so it is read leniently.
        var body = await call.JsonAsync(required: false);
        lock (store.Sync)
        {
            var (token, _) = TokenAndVersion(call);
            var record = Record(call, token);
            if (record.CompletedDate != null) return Json(StateJson(record));
            var revision = body.Int("Revision");
            if (revision is > 0) EnsureRevision(record, revision);

            if (record.RuntimeInstanceId == null && record.ForwardedByRuntimeId == call.InstanceId && record.RecordType == "Task")
            {
                // Commit after forwarding: the sender's submission is complete, the task stays open
                // for its recipient. Only this answer carries the completion date.
                var answer = StateJson(record);
                answer["CompletedDate"] = StubJson.Format(store.Now);
                return Json(answer);
            }

            EnsureHeldBy(record, call);
            var missing = record.MissingFiles;
            if (missing.Count > 0)
                throw ApiException.Forbidden("RecordIncomplete",
                    "Files are missing; upload them before the commit: " + string.Join(", ", missing.Select(id => id.ToString("N"))));
            var now = store.Now;
            var user = CurrentUser(call);
            record.CompletedDate = now;
            record.ReceivedCompletedDate = now;
            record.Revision++;
            record.History.Add(new HistoryEntry { TimeStamp = now, UserEmail = user.Email, UserId = user.Id, Action = 3 });
            return Json(StateJson(record));
        }
    }

    private async Task<IResult> UploadFileAsync(Call call)
    {
        var bytes = await call.BytesAsync();
        if (bytes.Length == 0) throw new ApiException(ErrorCodes.DataValidation, "The uploaded file is empty.");
        lock (store.Sync)
        {
            if (call.Runtime == null) throw ApiException.Forbidden("WrongRuntime", "Unknown device.");
            var (token, _) = TokenAndVersion(call);
            var record = Record(call, token);
            EnsureOpen(record);
            EnsureHeldBy(record, call);
            var fileId = call.RouteGuid("file");
            if (!RecordFiles.CollectFileIds(record.Raw).Contains(fileId))
                throw new ApiException(ErrorCodes.ResourceNotFound, "The record does not refer to this file.");
            record.Files[fileId] = bytes;
            return NoContent();
        }
    }

    private IResult DownloadFile(Call call)
    {
        var (token, _) = TokenAndVersion(call);
        var record = Record(call, token);
        return record.Files.TryGetValue(call.RouteGuid("file"), out var bytes)
            ? Results.Bytes(bytes, "application/octet-stream")
            : throw new ApiException(ErrorCodes.ResourceNotFound, "The file has not been uploaded.");
    }

    private IResult Pdf(Call call)
    {
        var token = RegisteredToken(call);
        if (token.IsDesigner) throw new ApiException(ErrorCodes.InvalidTokenType, "Preview forms have no reports.");
        var version = token.FindVersion(call.Route("ver"))
                      ?? throw new ApiException(ErrorCodes.SmapVersionIsDeleted, $"Version {call.Route("ver")} does not exist.");
        var record = Record(call, token);
        var title = string.IsNullOrWhiteSpace(record.Title) ? token.Name : record.Title;
        var bytes = MinimalPdf.Create(title, RecordReport.Lines(token, store.Tokens[token.TokenId].FindVersion(record.Version) ?? version, record));
        call.Http.Response.Headers.ContentDisposition = $"attachment; filename=\"{RecordReport.AsciiFileName(title)}.pdf\"";
        return Results.Bytes(bytes, "application/pdf");
    }

    // ---------------------------------------------------------------- users and subscriptions

    private UserState User(Call call)
        => store.Users.TryGetValue(call.RouteGuid("user"), out var user) ? user : throw new ApiException(ErrorCodes.UserNotFound, "Unknown user.");

    private UserState LinkedUser(Call call)
    {
        var user = User(call);
        if (!call.Runtime.Users.Contains(user.Id))
            throw new ApiException(ErrorCodes.RuntimeRegistrationNotFound, "This device is not registered for the user.");
        return user;
    }

    private IResult UnregisterUser(Call call)
    {
        var user = LinkedUser(call);
        if (call.Runtime.Tokens.Any(id => store.Tokens.TryGetValue(id, out var t) && t.OwnerUserId == user.Id))
            throw new ApiException(ErrorCodes.CantUnregisterUserWithInstallations, "Remove the user's forms from this device first.");
        call.Runtime.Users.Remove(user.Id);
        return NoContent();
    }

    private IResult UserTokens(Call call)
    {
        var user = LinkedUser(call);
        return Json(new JObject
        {
            // Installable forms only: a designer (preview) token has no Version and is installed through its preview link.
            ["Tokens"] = new JArray(store.Tokens.Values.Where(t => t.OwnerUserId == user.Id && !t.IsDesigner).OrderBy(t => t.Name)
                                         .Select(t => TokenDescriptor(t, null))),
        });
    }

    private async Task<IResult> StartRegisterAsync(Call call)
    {
        var body = await call.JsonAsync();
        var email = body.Str("Email")?.Trim();
        if (string.IsNullOrEmpty(email) || !email.Contains('@') || email.StartsWith('@') || email.EndsWith('@'))
            throw new ApiException(ErrorCodes.DataValidation, "A valid e-mail address is required.");
        lock (store.Sync)
        {
            var user = store.FindUserByEmail(email);
            if (user == null)
            {
                user = new UserState { Id = Guid.NewGuid(), Email = email, Name = email.Split('@')[0], Confirmed = store.Now };
                store.Users[user.Id] = user;
            }
            if (!call.Runtime.Users.Contains(user.Id))
            {
                var devices = store.Runtimes.Values.Count(r => r.Users.Contains(user.Id));
                if (devices >= store.MaxDevicesPerUser)
                    throw new ApiException(ErrorCodes.RuntimeInstanceRegistration, "Too many devices are registered for this account.");
                // The real system mails a confirmation link; the stand-in links the device at once.
                call.Runtime.Users.Add(user.Id);
            }
            return NoContent();
        }
    }

    private static JObject SubscriptionJson(SubscriptionState sub) => new()
    {
        ["Source"] = sub.Source,
        ["SubscriptionType"] = sub.SubscriptionType,
        ["SubscriptionId"] = sub.SubscriptionId,
        ["AppleTransactionId"] = sub.AppleTransactionId,
    };

    private async Task<IResult> ViaPurchaseAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var transaction = body.Str("AppleTransactionId");
            var user = store.Users.Values.FirstOrDefault(u => transaction != null && u.Subscription?.AppleTransactionId == transaction)
                       ?? throw new ApiException(ErrorCodes.InvalidSubscription, "No subscription belongs to this purchase.");
            call.Runtime.Users.Add(user.Id);
            return NoContent();
        }
    }

    private async Task<IResult> CreateSubscriptionAsync(Call call)
    {
        var body = await call.JsonAsync();
        lock (store.Sync)
        {
            var user = User(call);
            var transaction = body.Str("AppleTransactionId");
            if (string.IsNullOrEmpty(transaction)) throw new ApiException(ErrorCodes.DataValidation, "AppleTransactionId is required.");
            if (store.Users.Values.Any(u => u.Id != user.Id && u.Subscription?.AppleTransactionId == transaction))
                throw new ApiException(ErrorCodes.EmailUsed, "This purchase already belongs to another account.");
            user.Subscription ??= new SubscriptionState { SubscriptionId = Guid.NewGuid() };
            user.Subscription.Source = body.Str("Source") ?? "Apple";
            user.Subscription.AppleTransactionId = transaction;
            user.Subscription.AppleReceiptAsBase64 = body.Str("AppleReceiptAsBase64");
            return Json(SubscriptionJson(user.Subscription));
        }
    }

    private IResult GetSubscription(Call call)
    {
        var user = User(call);
        return user.Subscription == null
            ? throw new ApiException(ErrorCodes.InvalidSubscription, "The user has no subscription.")
            : Json(SubscriptionJson(user.Subscription));
    }

    // ---------------------------------------------------------------- helpers for manual testing

    private IResult StateSummary() => Json(new JObject
    {
        ["Runtimes"] = new JArray(store.Runtimes.Values.Select(r => new JObject
        {
            ["Id"] = r.Id, ["Tokens"] = new JArray(r.Tokens), ["Users"] = new JArray(r.Users),
            ["LastPing"] = r.LastPing is { } p ? StubJson.Format(p) : null,
        })),
        ["Users"] = new JArray(store.Users.Values.Select(u => new JObject { ["UserId"] = u.Id, ["Email"] = u.Email })),
        ["Tokens"] = new JArray(store.Tokens.Values.Select(t => new JObject
        {
            ["TokenId"] = t.TokenId, ["Name"] = t.Name, ["Versions"] = new JArray(t.Versions.Select(v => v.Text)),
            ["IsDemo"] = t.IsDemo, ["IsDesigner"] = t.IsDesigner, ["Owner"] = Owner(t)?.Email,
        })),
        ["Records"] = new JArray(store.Records.Values.Select(StateJson)),
    });

    /// <summary>Marks the token's current version as updated, so the next hello ping triggers an update.</summary>
    private IResult TouchToken(Call call)
    {
        var token = Token(call.RouteGuid("tok"));
        token.Current.LastUpdate = store.Now;
        return Json(TokenDescriptor(token, null));
    }

    /// <summary>The licence ends: no device lists the token any more (the next ping reports it gone).</summary>
    private IResult RevokeToken(Call call)
    {
        var token = Token(call.RouteGuid("tok"));
        foreach (var runtime in store.Runtimes.Values) runtime.Tokens.Remove(token.TokenId);
        return Json(TokenDescriptor(token, null));
    }
}
