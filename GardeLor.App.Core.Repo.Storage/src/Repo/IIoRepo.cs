namespace GardeLor.App.Core.Repo.Storage.Repo
{
    /// <summary>
    /// Base for the repos that touch the file system.
    /// </summary>
    public interface IIoRepo
    {
        /// <summary>
        /// Ensures that a folder exists in the filePath.
        /// Creates the folder if it does not yet exist.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        void EnsureFolder(string filePath);

        /// <summary>
        /// Gets the size of the file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        ulong GetFileSize(string filePath);
    }
}
