/*
 * Outcomes a job runner can return: succeeded, retry later, or canceled.
 */
namespace GardeLor.App.Core.Services.Queue.Scheduler
{
    public enum JobResultEnum
    {
        Succeeded,
        /// <summary>
        /// The runners shown return this for transient failures and throw for permanent ones.
        /// </summary>
        Retry,
        Canceled
    }
}
