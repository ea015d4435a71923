/*
 * Contract for running one queued job asynchronously; implementations are registered per job type.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
    public interface IJobRunner
    {
        Task ExecuteJobAsync();
    }
}
