// Backend stand-in: builds the web application. Listens on loopback only, on the URL
// from "--urls http://127.0.0.1:PORT" or "--port PORT" (default 5080). "--data DIR" seeds from a
// directory instead of the data files embedded in the assembly. Tests start it in-process with
// StartAsync (port 0 picks a free port).
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace GardeLor.Backend.Stub;

public static class BackendHost
{
    public const int DefaultPort = 5080;

    public static WebApplication Create(string[] args, Action<Store> configure = null)
    {
        args ??= Array.Empty<string>();
        var dataDir = Option(args, "--data");
        var port = Option(args, "--port");
        var urls = Option(args, "--urls") ?? $"http://127.0.0.1:{(port != null ? int.Parse(port) : DefaultPort)}";
        foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var host = new Uri(url.Replace("*", "invalid").Replace("+", "invalid")).Host;
            if (host != "127.0.0.1" && host != "localhost" && host != "[::1]")
                throw new ArgumentException($"The backend stand-in only listens on loopback addresses, not '{url}'.");
        }

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args.Where((a, i) => !IsOwnOption(args, i)).ToArray(),
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.WebHost.UseUrls(urls);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        var store = new Store();
        Seed.Load(store, dataDir != null ? new DirectorySeedSource(dataDir) : new EmbeddedSeedSource());
        configure?.Invoke(store);
        var api = new BackendApi(store);
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton(api);

        var app = builder.Build();
        api.Map(app);
        return app;
    }

    /// <summary>Starts the stand-in on 127.0.0.1 (port 0 = any free port) and returns it with its base address.</summary>
    public static async Task<(WebApplication App, Uri BaseAddress)> StartAsync(int port = 0, Action<Store> configure = null)
    {
        var app = Create(new[] { "--urls", $"http://127.0.0.1:{port}" }, configure);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return (app, new Uri(address.TrimEnd('/') + "/"));
    }

    /// <summary>The client's BackendApiEndpoint for a base address (trailing slash required).</summary>
    public static string ApiEndpoint(Uri baseAddress) => new Uri(baseAddress, "backend/v1/").ToString();

    private static string Option(string[] args, string name)
    {
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == name && i + 1 < args.Length) return args[i + 1];
            if (args[i].StartsWith(name + "=", StringComparison.Ordinal)) return args[i].Substring(name.Length + 1);
        }
        return null;
    }

    private static bool IsOwnOption(string[] args, int i)
    {
        static bool Own(string a) => a is "--data" or "--port" or "--urls"
                                     || a.StartsWith("--data=") || a.StartsWith("--port=") || a.StartsWith("--urls=");
        return Own(args[i]) || (i > 0 && args[i - 1] is "--data" or "--port" or "--urls");
    }
}
