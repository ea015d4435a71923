namespace GardeLor.App.Core.Platform.Contract
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for a platform specific statusbar servive
    /// </summary>
    public interface IStatusBarService
    {
        /// <summary>
        /// Starts the progress.
        /// </summary>
        /// <returns></returns>
        Task StartProgressAsync();

        /// <summary>
        /// Stops the progress.
        /// </summary>
        /// <returns></returns>
        Task StopProgressAsync();
    }
}
