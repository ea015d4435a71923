using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Platform.Contract
{
    /// <summary>
    /// Interface for storing files on the device external data storage
    /// </summary>
    public interface IExternalFileStorageService
    {
        /// <summary>
        /// Stores a file on the device external data storage.
        /// </summary>
        /// <param name="stream">The stream with the file's contents.</param>
        /// <param name="name">The name of the needed file (with extension).</param>
        /// <returns>A task which completes when the file has been stored.</returns>
        Task StoreInExternalStorage(Stream stream, string name);

        /// <summary>
        /// Reads a file from the devices app directory.
        /// </summary>
        /// <param name="fileName">The Filename with extension</param>
        /// <returns></returns>
        Task<Stream> GetFromExternalStorage(string fileName);
    }
}
