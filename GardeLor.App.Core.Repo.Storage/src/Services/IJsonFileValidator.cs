using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Services
{
    /// <summary>
    /// interface for json file validator to prove the schema of a json file
    /// </summary>
    public interface IJSONFileValidator
    {
        /// <summary>
        /// validates a json file and returns if it is valid or not
        /// </summary>
        /// <param name="filePath">the path to the json file</param>
        /// <returns>true if the json file is valid</returns>
        Task<bool> ValidateAsync(string filePath);
    }
}
