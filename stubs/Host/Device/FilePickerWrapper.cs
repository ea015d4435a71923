// Console host: stands in for the device file picker (007 FilePickerWrapper calls
// Xamarin.Essentials' FilePicker, which has no platform here). The picked file is a path the
// user types; an empty line, "!cancel" or the end of input dismisses the picker (null). Being
// registered from the host's assembly, after the core, it replaces 007's registration.
#nullable enable annotations
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Services.BrickModules.Attachment;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IFilePickerWrapper))]
    public class FilePickerWrapper : IFilePickerWrapper
    {
        public async Task<IFileResultWrapper> PickAsync(string pickerTitle, ICollection<FileContentType> allowedTypes)
        {
            if (pickerTitle == null) throw new ArgumentNullException(nameof(pickerTitle));
            if (allowedTypes == null) throw new ArgumentNullException(nameof(allowedTypes));

            Out.Line("[file picker] " + pickerTitle + " (allowed: " + string.Join(", ", allowedTypes.Select(t => t.FileExtension)) + ") [type a file path / empty line = cancel]");
            while (true)
            {
                Out.Write("file> ");
                var path = (await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false))?.Trim();
                if (string.IsNullOrEmpty(path) || path == ConsoleUserDialogs.CancelAnswer)
                {
                    Out.Notice("file picker cancelled");
                    return null!;
                }
                if (File.Exists(path)) return new PickedFile(Path.GetFullPath(path));
                Out.Notice("no such file: " + path);
            }
        }

        private sealed class PickedFile : IFileResultWrapper
        {
            private readonly string path;

            public PickedFile(string path) { this.path = path; }

            public string? Name => Path.GetFileName(path);

            public Task<Stream> OpenStreamAsync() => Task.FromResult<Stream>(File.OpenRead(path));
        }
    }
}
