/*
 * Tests the job queue and its runner with a DispatchProxy null object standing in for every
 * service contract, so only the calls a test gives a handler for behave differently from defaults.
 * CreateQueue wires a Queue whose loader starts it empty, takes the runners from the container
 * keyed by job type, and replaces the upload runner's interface dependencies with fakes. The
 * caller's upload delegate decides how each upload ends. Tests add a job, run the runner, then
 * check what the queue keeps and in which state. The last test exercises JobLoader alone, feeding
 * it fake record headers and smap infos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Autofac.Features.Indexed;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Exceptions;
using GardeLor.App.Core.Model.Job;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Services.Queue.JobRunner;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using Xunit;
using Queue = GardeLor.App.Core.Services.Queue.Scheduler.Queue;

namespace GardeLor.Tests;

public class QueueTests
{
    /// <summary>Null object for a contract: answers from the given handlers by method name, else with defaults.</summary>
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Keyed by method name only, so overloads of one name share a handler; it stays empty for
        /// a proxy built without handlers, which then answers every call with a default.
        /// </summary>
        private Dictionary<string, Func<object[], object>> handlers = new();

        /// <summary>
        /// DispatchProxy.Create returns an instance of a generated type that derives from Fake and
        /// implements T, so the cast through object reaches this instance's field; ToDictionary
        /// throws if two handlers name the same method.
        /// </summary>
        public static T Of<T>(params (string Method, Func<object[], object> Handler)[] handlers)
        {
            var fake = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)fake).handlers = handlers.ToDictionary(h => h.Method, h => h.Handler);
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // A matching handler wins and receives the call's arguments as passed.
            if (handlers.TryGetValue(method.Name, out var handler)) return handler(args);
            var type = method.ReturnType;
            // Async members without a handler complete at once, so awaiting code goes on
            // immediately.
            if (type == typeof(Task)) return Task.CompletedTask;
            // Task.FromResult is generic, so it is closed over T by reflection; the null argument
            // becomes the default of T when T is a value type.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new object[] { null });
            // Other value types get their default instance; void and reference types get null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// One descriptor shared by the queue tests; its id is new for each test run.
    /// </summary>
    private static readonly TokenDescriptor Token = new() { TokenId = Guid.NewGuid(), Name = "smap" };

    /// <summary>
    /// The queue runner as the app builds it: runners come from the container by the job type
    /// keys of their [Service] attributes, with stand-ins for the services they call.
    /// </summary>
    private static (Queue, QueueRunner, IDisposable) CreateQueue(Func<Task<DataRecord>> upload)
    {
        var messenger = new MvxMessengerHub();
        // The loader reports no stored jobs, so the queue holds only what a test adds.
        var queue = new Queue(messenger, Fake.Of<IJobLoader>(("GetJobsAsync", _ => Task.FromResult<IReadOnlyList<Job>>(new List<Job>()))));
        // Scanning only the runner assembly registers the [Service] runners the index below looks
        // up by job type.
        var ioc = new IocContainer(ServiceScope.Runtime, new[] { typeof(QueueRunner).Assembly });
        var scope = ioc.Container.BeginLifetimeScope(builder =>
        {
            // Each interface parameter of the upload runner's first constructor gets a fake with
            // no handlers; Fake.Of is generic, so it is closed over each parameter type by
            // reflection. Non-interface parameters are left to the container.
            foreach (var parameter in typeof(UploadDataRecordRunner).GetConstructors()[0].GetParameters().Where(p => p.ParameterType.IsInterface))
                builder.RegisterInstance(typeof(Fake).GetMethod(nameof(Fake.Of))!.MakeGenericMethod(parameter.ParameterType)
                    .Invoke(null, new object[] { Array.Empty<(string, Func<object[], object>)>() })!).As(parameter.ParameterType);
            // Registered after the loop, so in Autofac this uploader takes precedence over any
            // empty fake registered above for the same contract.
            builder.RegisterInstance(Fake.Of<IDataRecordUploader>(("UploadAsync", _ => upload()))).As<IDataRecordUploader>();
            // Runners resolved from this scope get the same queue instance the test inspects.
            builder.RegisterInstance(queue);
        });
        // The index maps a job's type to a factory for its runner, which is how QueueRunner picks
        // the runner for each job.
        var runner = new QueueRunner(new ExtendedLock(), scope.Resolve<IIndex<Type, Func<Job, IJobRunner>>>(), queue, messenger, Fake.Of<IStatusBarService>());
        // The container is handed back as the disposable, so disposing it also ends the scope
        // built from it.
        return (queue, runner, ioc);
    }

    [Theory]
    [InlineData("succeed", null)]
    [InlineData("cancel", null)]
    [InlineData("fail", JobStateEnum.Failed)]
    public async Task AddedJobIsRunByItsRunnerAndLeavesTheQueueUnlessItFailed(string outcome, JobStateEnum? keptState)
    {
        int uploads = 0;
        var (queue, runner, ioc) = CreateQueue(() =>
        {
            uploads++;
            return outcome switch
            {
                "cancel" => throw new DataRecordUploadCanceledException(),
                "fail" => throw new InvalidOperationException("upload broke"),
                _ => Task.FromResult(new DataRecord()),
            };
        });
        using (ioc)
        {
            var job = new UploadDataRecordJob(Token, Guid.NewGuid());
            await queue.AddJobAsync(job);

            // The second run shows that a finished, cancelled or failed job is not picked up
            // again: uploads must stay at one.
            await runner.RunJobsAsync();
            await runner.RunJobsAsync();

            Assert.Equal(1, uploads);
            // A job that left the queue gives null here; only the failed one stays, in the Failed
            // state.
            Assert.Equal(keptState, (await queue.GetJobsOfTypeAsync<UploadDataRecordJob>()).SingleOrDefault()?.State);
        }
    }

    [Fact]
    public async Task ConnectionErrorKeepsTheJobForRetryAndResetRunsItAgain()
    {
        int uploads = 0;
        // Only the first upload throws the connection error; every later upload succeeds.
        var (queue, runner, ioc) = CreateQueue(() => ++uploads == 1
            ? throw new SmapConnectionException("offline")
            : Task.FromResult(new DataRecord()));
        using (ioc)
        {
            var job = new UploadDataRecordJob(Token, Guid.NewGuid());
            await queue.AddJobAsync(job);

            await runner.RunJobsAsync();
            Assert.Equal(JobStateEnum.Retry, job.State);
            // The retried job is still the same instance in the queue, not a copy.
            Assert.Same(job, await queue.GetJobAsync(job.JobId));

            // Resetting retry states makes the job runnable again, so this run uploads it a second
            // time and removes it.
            await runner.ResetRetryJobStatesAsync();
            await runner.RunJobsAsync();
            Assert.Equal(2, uploads);
            Assert.Null(await queue.GetJobAsync(job.JobId));
        }
    }

    [Fact]
    public async Task JobLoaderRebuildsUploadAndDeleteJobsFromStoredRecordsAndSkipsPreviewSmaps()
    {
        var version = new TokenDescriptor { TokenId = Guid.NewGuid() };
        var preview = new TokenDescriptor { TokenId = Guid.NewGuid() };
        // One record for each case the loader tells apart: deleted, sent, sent with validation
        // errors, never sent, and sent in a preview smap.
        Guid deleted = Guid.NewGuid(), sent = Guid.NewGuid(), invalid = Guid.NewGuid(), draft = Guid.NewGuid(), previewSent = Guid.NewGuid();
        var now = Instant.FromUtc(2024, 5, 1, 12, 0);
        var headers = new Dictionary<Guid, DataRecordHeader>
        {
            [deleted] = new() { DeletedOn = now, ServerRecordId = Guid.NewGuid() },
            [sent] = new() { SendDate = now },
            [invalid] = new() { SendDate = now, ValidationErrors = new() },
            [draft] = new(),
            [previewSent] = new() { SendDate = now },
        };
        var loader = new JobLoader(
            Fake.Of<IDataRecordService>(
                ("GetRecordIdsForVersion", a => ((TokenDescriptor)a[0]) == version ? new[] { deleted, sent, invalid, draft } : new[] { previewSent }),
                ("GetHeaderAsync", a => Task.FromResult(headers[(Guid)a[1]]))),
            Fake.Of<ISmapPackageRepo>(("GetAllVersionTokensInFolder", a => (IList<TokenDescriptor>)new List<TokenDescriptor> { (Guid)a[0] == version.TokenId ? version : preview })),
            Fake.Of<ISmapInfoService>(("GetAllAsync", _ => Task.FromResult<IEnumerable<SmapInfo>>(new[]
            {
                new SmapInfo { TokenId = version.TokenId, ActiveToken = version },
                new SmapInfo { TokenId = preview.TokenId, ActiveToken = preview, IsPreview = true },
            }))),
            Fake.Of<ILogService>(),
            Fake.Of<IRuntimeInitializer>(),
            Fake.Of<IClock>(("GetCurrentInstant", _ => now)));

        var jobs = await loader.GetJobsAsync();

        // Three jobs: a delete job, and upload jobs for the sent and invalid records; the draft
        // and the preview record give none.
        Assert.Equal(3, jobs.Count);
        Assert.Equal(deleted, Assert.Single(jobs.OfType<RecordDeleteJob>()).DataRecordId);
        var uploads = jobs.OfType<UploadDataRecordJob>().ToDictionary(j => j.DataRecordId, j => j.State);
        // An invalid record is rebuilt directly as Failed, a sent one as Created.
        Assert.Equal(new Dictionary<Guid, JobStateEnum> { [sent] = JobStateEnum.Created, [invalid] = JobStateEnum.Failed }, uploads);
    }
}
