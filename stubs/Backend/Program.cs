// Backend stand-in: entry point. Example:
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
// The client then uses GARDELOR_BACKEND_URL=http://127.0.0.1:5080/backend/v1/
using GardeLor.Backend.Stub;

var app = BackendHost.Create(args);
app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine("GardeLor backend stand-in listening on " + string.Join(", ", app.Urls) + " (API under /backend/v1/)"));
app.Run();
