// Console host: the host's settings (data folder, backend address, typed location) and
// its console output. Stands in for what Android gives the app: the app's private files folder
// and the endpoints baked into a build (here from the command line or environment).
#nullable enable annotations
using System;
using System.IO;
using GardeLor.App.Core.Shared.Contract.Impl;

namespace GardeLor.Host
{
    public static class HostEnvironment
    {
        /// <summary>Environment variable naming the data folder when --data is not given.</summary>
        public const string DataFolderEnvironmentVariable = "GARDELOR_DATA";

        /// <summary>The app's files folder (file store root, settings, log). Set once at start.</summary>
        public static string DataFolder { get; private set; } = Path.GetFullPath(".gardelor-host-data");

        /// <summary>A position given with --location ("lat,lon[,alt[,accuracy]]"); null = ask on the console.</summary>
        public static string? Location { get; set; }

        /// <summary>Path of the host's log file (ILogService errors, IMvxLog lines).</summary>
        public static string LogFile => Path.Combine(DataFolder, "host.log");

        public static void SetDataFolder(string folder)
        {
            DataFolder = Path.GetFullPath(folder);
            Directory.CreateDirectory(DataFolder);
        }

        /// <summary>
        /// Points 009 AppConfiguration at a backend: a full API endpoint (".../backend/v1/") is taken as
        /// it is, a bare address ("http://127.0.0.1:5080") gets "backend/v1/" appended. The SignalR
        /// endpoint follows (".../backend/") unless its own variable is set.
        /// </summary>
        public static void SetBackend(string url)
        {
            var uri = new Uri(url.Trim());
            var text = uri.ToString();
            if (uri.AbsolutePath == "/" || uri.AbsolutePath.Length == 0)
                text = new Uri(uri, "backend/v1/").ToString();
            if (!text.EndsWith("/", StringComparison.Ordinal))
                text += "/";
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, text);
            if (string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(AppConfiguration.SignalRUrlEnvironmentVariable)))
            {
                var signalR = text.EndsWith("v1/", StringComparison.Ordinal) ? text.Substring(0, text.Length - 3) : text;
                Environment.SetEnvironmentVariable(AppConfiguration.SignalRUrlEnvironmentVariable, signalR);
            }
        }

        public static string? BackendUrl => Environment.GetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable);
    }

    /// <summary>Console output shared by all threads (one line at a time).</summary>
    public static class Out
    {
        private static readonly object Gate = new object();

        public static void Line(string text = "")
        {
            lock (Gate) Console.Out.WriteLine(text);
        }

        public static void Write(string text)
        {
            lock (Gate)
            {
                Console.Out.Write(text);
                Console.Out.Flush();
            }
        }

        /// <summary>An event that happened outside the current command's output (a notice in brackets).</summary>
        public static void Notice(string text) => Line("[" + text + "]");

        public static void Log(string text)
        {
            try
            {
                lock (Gate) File.AppendAllText(HostEnvironment.LogFile, DateTime.Now.ToString("HH:mm:ss.fff ") + text + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
