/*
 * Adapts a Xamarin.Essentials FileResult to IFileResultWrapper, exposing its file name and opening
 * its content through OpenReadAsync.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    public class FileResultWrapper : IFileResultWrapper
    {
        private readonly FileResult fileResult;

        public FileResultWrapper(FileResult fileResult)
        {
            if (fileResult == null)
            {
                throw new ArgumentNullException(nameof(fileResult));
            }

            this.fileResult = fileResult;
        }

        public string Name { get => fileResult.FileName; }

        /// <summary>
        /// Returns the stream from OpenReadAsync unchanged; the caller is responsible for disposing
        /// it.
        /// </summary>
        public Task<Stream> OpenStreamAsync()
        {
            return fileResult.OpenReadAsync();
        }
    }
}
