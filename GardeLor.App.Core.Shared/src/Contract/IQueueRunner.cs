using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared.Contract
{
    /// <summary>
    /// Service that is started on app instance start
    /// (it is singleton scope dependent)
    ///
    /// <remarks>
    /// When this service starts depends on our platforms that run the app code (UWP, Android, iOS)
    /// but in iOS case we decided that it should start on app activation to ensure clean code.
    /// </remarks>
    ///
    /// It is a long running background task and responsible for serving attachment upload requests
    /// if there is no internet at the time of the gesture.
    /// </summary>
    public interface IQueueRunner
    {
        bool IsActive { get; }
        bool IsRunning { get; }

        /// <summary>
        /// The queue exists to upload attachments that could not be sent while the device was
        /// offline.
        /// </summary>
        Task RunJobsAsync();

        /// <summary>
        /// Lets jobs that are waiting on a retry be picked up again, for example after the
        /// connection comes back.
        /// </summary>
        Task ResetRetryJobStatesAsync();
    }
}
