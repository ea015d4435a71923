/*
 * Contract that loads the jobs and returns them as a read-only list.
 */
using GardeLor.App.Core.Model.Jobs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.Scheduler
{
    public interface IJobLoader
    {
        Task<IReadOnlyList<Job>> GetJobsAsync();
    }
}
