using System.Reactive.Concurrency;

namespace GardeLor.App.Core.Shared.Reactive
{
    /// <summary>
    /// Wrapper implementation to support testable code with TestSchedulers by default,
    /// but use the right schedulers in release code.
    /// </summary>
    public interface ISchedulerProvider
    {
        /// <summary>
        /// Code should get its schedulers through this provider rather than from the static
        /// Scheduler members, so tests can substitute virtual-time schedulers.
        /// </summary>
        IScheduler CurrentThread { get; }
        IScheduler Immediate { get; }
        IScheduler NewThread { get; }
        IScheduler TaskPool { get; }
    }
}
