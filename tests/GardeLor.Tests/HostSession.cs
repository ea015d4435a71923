using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.Contract.Impl;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Runs the program as a user does: the console host (stubs/Host) starts the app in-process against the backend
    /// stand-in on a free loopback port; typed commands go in, the transcript (what the user sees) comes out. Each
    /// Run is a new start of the app on the same data folder, as when the app is opened again.
    /// </summary>
    public sealed class HostSession : IAsyncDisposable
    {
        private HostSession(WebApplication backend, Uri baseAddress, string dataFolder)
        {
            Backend = backend;
            BaseAddress = baseAddress;
            DataFolder = dataFolder;
        }

        public WebApplication Backend { get; }
        public Uri BaseAddress { get; }
        public string DataFolder { get; }

        /// <summary>The backend stand-in's state, to check what the server holds.</summary>
        public GardeLor.Backend.Stub.Store Store => (GardeLor.Backend.Stub.Store)Backend.Services.GetService(typeof(GardeLor.Backend.Stub.Store));

        public static async Task<HostSession> StartAsync()
        {
            var (app, baseAddress) = await GardeLor.Backend.Stub.BackendHost.StartAsync();
            var dataFolder = Path.Combine(Path.GetTempPath(), "gardelor-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, GardeLor.Backend.Stub.BackendHost.ApiEndpoint(baseAddress));
            return new HostSession(app, baseAddress, dataFolder);
        }

        /// <summary>Runs the commands (a dialog's answers follow the command that raises it) and gives the transcript.</summary>
        public string Run(params string[] lines)
        {
            var input = Console.In;
            var output = Console.Out;
            var transcript = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
                Console.SetOut(transcript);
                var code = GardeLor.Host.Program.Run(new[] { "--data", DataFolder });
                Assert.True(code == 0, transcript.ToString());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return transcript.ToString();
        }

        public async ValueTask DisposeAsync()
        {
            await Backend.StopAsync();
            await Backend.DisposeAsync();
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }
    }
}
