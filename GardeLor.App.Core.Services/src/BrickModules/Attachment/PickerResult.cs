/*
 * Bundles a picked file's name, open stream and detected content type, all required and non-null.
 * It owns the stream: Dispose closes it, so the stream must not be used after the result is
 * disposed.
 */
using System;
using System.IO;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    public sealed class PickerResult : IDisposable
    {
        public PickerResult(string fileName, Stream stream, FileContentType fileContentType)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (fileContentType == null)
            {
                throw new ArgumentNullException(nameof(fileContentType));
            }

            Name = fileName;
            Stream = stream;
            ContentType = fileContentType;
        }

        public Stream Stream { get; }

        public string Name { get; }

        public FileContentType ContentType { get; }

        /// <summary>
        /// Disposes only the stream; the name and content type stay readable.
        /// </summary>
        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
