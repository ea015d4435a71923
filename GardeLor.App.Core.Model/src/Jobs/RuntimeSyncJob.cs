namespace GardeLor.App.Core.Model.Jobs
{
    /// <summary>
    ///     Job for refreshing runtime and principal after changes to avoid lack of database performance and to make sure app is still able to receive runtime informations (after backup and restore).
    /// </summary>
    public class RuntimeSyncJob : Job
    {
        /// <summary>
        /// Ranks between uploads and cleanup, below every install and change job.
        /// </summary>
        protected override int GetPriority()
        {
            return 25;
        }
    }
}
