// Console host: stands in for 010 ExternalFileStorageService (stores a backup zip under
// the app's files folder "backups" and offers it to a share target). Writes the file to
// <data>/backups/ and prints its path; reading back is not supported, as on Android.
#nullable enable annotations
using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IExternalFileStorageService), ServiceBehaviour.Singleton)]
    public class ExternalFileStorageService : IExternalFileStorageService
    {
        private const string Prefix = "backups";

        public async Task StoreInExternalStorage(Stream stream, string name)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            var path = SharedFiles.PathFor(Prefix, name);
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file).ConfigureAwait(false);
            }
            Out.Line("[shared file] " + path);
        }

        public Task<Stream> GetFromExternalStorage(string fileName) => throw new NotSupportedException();
    }

    /// <summary>Where the host writes files it hands "to another app" (a share target or viewer).</summary>
    public static class SharedFiles
    {
        /// <summary>A free path &lt;data&gt;/&lt;folder&gt;/&lt;timestamp&gt;_&lt;name&gt; (the folder is created).</summary>
        public static string PathFor(string folder, string? name)
        {
            var directory = Path.Combine(HostEnvironment.DataFolder, folder);
            Directory.CreateDirectory(directory);
            var safe = string.IsNullOrWhiteSpace(name) ? "file" : Path.GetFileName(name);
            return Path.Combine(directory, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "_" + safe);
        }
    }
}
