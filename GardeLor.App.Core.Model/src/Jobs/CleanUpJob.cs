namespace GardeLor.App.Core.Model.Jobs
{
    /// <summary>
    ///     Job for clearing cache and obsolete model data.
    /// </summary>
    public class CleanUpJob : Job
    {
        /// <summary>
        /// Lowest priority of the shown jobs, so cleanup yields to every other job type.
        /// </summary>
        protected override int GetPriority()
        {
            return 1;
        }
    }
}
