/*
 * Exposes four standard Rx schedulers through ISchedulerProvider. It is registered through the
 * Service attribute with the NewInstance behaviour and the Every scope.
 */
using GardeLor.App.Core.Shared.IoC;
using System.Reactive.Concurrency;

namespace GardeLor.App.Core.Shared.Reactive;

[Service(typeof(ISchedulerProvider), ServiceBehaviour.NewInstance, ServiceScope.Every)]
public sealed class SchedulerProvider : ISchedulerProvider
{
    public IScheduler CurrentThread => Scheduler.CurrentThread;

    public IScheduler Immediate => Scheduler.Immediate;

    public IScheduler NewThread => NewThreadScheduler.Default;

    public IScheduler TaskPool => TaskPoolScheduler.Default;
}
