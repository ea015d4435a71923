/*
 * Integration tests that build the app's dependency container by reflection over the service
 * assemblies and run the package loader and the record entry cache against a real file store in a
 * temporary folder. The constructor builds the container and makes it the global
 * IocContainer.Current, so tests in this class share that global state with every class of the
 * same collection, which xUnit does not run in parallel. Dispose frees the container, clears the
 * backend URL variable that the cache test sets, and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract.Impl;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.Backend.Stub;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json.Linq;
using NodaTime;
using Xunit;
using Fake = GardeLor.Tests.QueueTests.Fake;

namespace GardeLor.Tests
{
    /// <summary>
    /// The 007 services as the app builds them from the [Service] attributes of 001, 003, 005, 007 and
    /// 008, on a file store in a fresh temp folder, with the console host's device stand-ins; the smap
    /// info and the log are fakes. The server is the backend stand-in, started by the test that needs it.
    /// </summary>
    [Collection("IocContainer.Current")]
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no dashes) gives each test instance its own
        /// folder, so runs never read each other's packages or records.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "gardelor-services-" + Guid.NewGuid().ToString("N"));
        /// <summary>The Garden Inspection form of the backend stand-in's seed.</summary>
        private readonly BackendTokenDescriptor token = new() { TokenId = new Guid("6f1c2d3e-0000-4000-8000-000000000001"), Version = new VersionInfo(1, 1), Name = "Garden Inspection" };
        /// <summary>
        /// Owned by this instance and disposed in Dispose; each test resolves its services from it.
        /// </summary>
        private readonly IContainer container;

        public ServicesTests()
        {
            // Besides returning the container, this replaces IocContainer.Current, so constructing
            // the fixture changes global state before any test body runs.
            container = BuildContainer(root, token);
        }

        /// <summary>
        /// Builds the container on a file store in root and makes it IocContainer.Current; extra
        /// adds stand-ins a test needs beyond the shared ones (a later registration wins).
        /// </summary>
        internal static IContainer BuildContainer(string root, BackendTokenDescriptor token, Action<ContainerBuilder>? extra = null)
        {
            // One store instance serves both file-store interfaces registered below, so sync and
            // async callers see the same root folder.
            var store = new MvxFileStore(root);
            // ActiveToken is the same descriptor the tests pass around, so code asking
            // ISmapInfoService for the active form gets the tests' token.
            var smapInfo = new SmapInfo { TokenId = token.TokenId, ActiveToken = token };
            // The registrations of the [Service] attributes, with the stand-ins added after them
            // (IocContainer's own hook for that is internal).
            var builder = (ContainerBuilder)typeof(IocContainer)
                .GetMethod("CreateContainerBuilderAndRegisterService", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[]
                {
                    new[] { typeof(IocContainer).Assembly, typeof(LogicFactory).Assembly, typeof(SmapPackageRepo).Assembly, typeof(TransferManager).Assembly, typeof(Queue).Assembly, typeof(SmapLoader).Assembly },
                    ServiceScope.Runtime
                })!;
            // These registrations come after the reflected ones, so Autofac resolves them in place
            // of any the assemblies register for the same interfaces.
            builder.RegisterInstance(store).As<IMvxFileStore>().As<IMvxFileStoreAsync>();
            builder.RegisterInstance(new MvxMessengerHub()).As<IMvxMessenger>();
            builder.RegisterInstance(SystemClock.Instance).As<IClock>();
            builder.RegisterInstance(DateTimeZoneProviders.Tzdb).As<IDateTimeZoneProvider>();
            builder.RegisterInstance(Fake.Of<ILogService>()).As<ILogService>();
            builder.RegisterType<GardeLor.Host.Device.DeviceInformationService>().As<IDeviceInformationService>();
            builder.RegisterType<GardeLor.Host.Device.HttpHandlerFactory>().As<IHttpHandlerFactory>();
            // GetAsync ignores its argument and returns a completed task holding the smapInfo
            // built above.
            builder.RegisterInstance(Fake.Of<ISmapInfoService>(("GetAsync", _ => Task.FromResult(smapInfo)))).As<ISmapInfoService>();
            // Runs after the shared registrations so a test's own registrations override them.
            extra?.Invoke(builder);
            // No registration can be added after Build; the caller owns the returned container and
            // must dispose it.
            var container = builder.Build();
            // The brick and value converters of the package JSON resolve through the current container.
            IocContainer.Current = (IocContainer)Activator.CreateInstance(typeof(IocContainer),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { container }, null)!;
            return container;
        }

        public void Dispose()
        {
            container.Dispose();
            // Undoes the backend URL set by the cache test, so a later test in the collection does
            // not point at a host that has already been disposed.
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, null);
            // The recursive delete removes every package and record a test wrote; the Exists check
            // covers a folder that was never created.
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        [Fact]
        public async Task StoredSmapPackageOpensAsModuleWithTheBricksOfItsPagesAndANewDraft()
        {
            // The package's token repeats the TokenId, version "1.1" and name of the token field,
            // so the repo files it under the version the loader asks for. The Number brick's
            // IsActive condition compares the "fertilized" checkbox with true.
            await container.Resolve<ISmapPackageRepo>().WriteAsync(JObject.Parse(
                "{\"Token\":{\"TokenId\":\"" + token.TokenId + "\",\"Version\":\"1.1\",\"Name\":\"Garden Inspection\"}," +
                "\"Definition\":{\"FormatVersion\":1,\"Pages\":[" +
                "{\"Type\":\"Page\",\"BrickId\":\"page-care\",\"Label\":\"Care log\",\"Sections\":[" +
                "{\"Type\":\"Section\",\"BrickId\":\"sec-plant\",\"Bricks\":[" +
                "{\"Type\":\"Select\",\"BrickId\":\"plant\",\"Label\":\"Plant\",\"IsRequired\":true,\"SelectItems\":[\"Tomato\",\"Basil\"]}," +
                "{\"Type\":\"Input\",\"BrickId\":\"note\",\"Label\":\"Note\"}," +
                "{\"Type\":\"SimpleGroup\",\"BrickId\":\"soil\",\"Label\":\"Soil\",\"Bricks\":[{\"Type\":\"Input\",\"BrickId\":\"soil-type\"}]}]}," +
                "{\"Type\":\"Section\",\"BrickId\":\"sec-care\",\"Bricks\":[" +
                "{\"Type\":\"Checkbox\",\"BrickId\":\"fertilized\",\"Label\":\"Fertilized\"}," +
                "{\"Type\":\"Number\",\"BrickId\":\"fertilizer-ml\",\"Label\":\"Fertilizer (ml)\",\"NumberType\":0,\"IsActive\":{\"TrueAction\":0,\"FalseAction\":1," +
                "\"Condition\":{\"compareType\":\"bool\",\"Op\":\"Eq\",\"Left\":{\"type\":\"brick\",\"BrickId\":\"fertilized\"},\"Right\":{\"type\":\"bool\",\"Value\":true}}}}]}]}," +
                "{\"Type\":\"AboutPage\",\"BrickId\":\"page-about\",\"Label\":\"About\",\"Sections\":[]}]}}"));
            // Resolved after the write so the loader finds the stored package.
            var loader = container.Resolve<ISmapLoader>();

            // The draft comes first because the module is opened on a record id; the next
            // assertions check that it is the version's only record.
            var draftId = await loader.CreateDraftDataRecordAsync(token);
            // The module arrives in a disposable handle; the using statement releases it when the
            // test ends.
            using var owned = await loader.CreateSmapModuleAsync(token.TokenId, draftId);
            var module = owned.Value;

            Assert.Equal(new[] { draftId }, container.Resolve<IDataRecordService>().GetRecordIdsForVersion(token));
            Assert.Equal(draftId, module.Data.DataRecordId);
            Assert.True(module.Data.IsDraft);
            // Only the brick of type Page counts as a form page; the AboutPage is listed but is
            // not one.
            Assert.Equal(new[] { ("page-care", true), ("page-about", false) }, module.SmapPages.Select(p => (p.PageId, p.IsFormPage)));
            // Children keep their JSON order; the SimpleGroup "soil" adds one child to its
            // section, not its inner input as well.
            Assert.Equal(new[] { "sec-plant: plant note soil", "sec-care: fertilized fertilizer-ml" },
                module.SmapPages[0].Sections.Select(s => s.Brick.BrickId + ": " + string.Join(" ", s.ChildModules.Select(m => m.Brick.BrickId))));
            var group = Assert.IsAssignableFrom<IContainerModule>(module.SmapPages[0].Sections[0].ChildModules[2]);
            // The group's first child gets the id "soil.GroupLabel", built from the group's id,
            // and comes ahead of the inner "soil-type" input.
            Assert.Equal(new[] { "soil.GroupLabel", "soil-type" }, group.ChildModules.Select(m => m.Brick.BrickId));
            // The visibility rule of a brick follows the brick it references; a hidden brick does not count.
            var fertilizer = module.SmapPages[0].BrickModulesWithDataField.Single(m => m.Brick.BrickId == "fertilizer-ml");
            // In a fresh draft the checkbox is not true, so the condition fails and the fertilizer
            // field is inactive.
            Assert.False(fertilizer.IsActive);
            Assert.False(module.AreAllActiveBricksValid); // the required plant is not chosen
        }

        [Fact]
        public async Task RecordEntryCacheListsLocalDraftAndServerOnlyRecordAndASentRecordOnce()
        {
            // Starts the backend host and returns it with the address it listens on.
            var (backend, baseAddress) = await BackendHost.StartAsync();
            // Disposes the host when the test method ends, before the class's Dispose clears the
            // URL variable.
            await using var _ = backend;
            // Set before any transfer call so those calls reach this host's API endpoint.
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, BackendHost.ApiEndpoint(baseAddress));
            // The device links anna's account and registers her form, so it sees her seeded task that no device holds.
            var transfer = container.Resolve<ITransferManager>();
            // The calls run in this order: the greeting with the device's runtime instance, then
            // the account registration, then the form registration.
            await transfer.HelloPingAsync(await container.Resolve<IRuntimeInitializer>().GetOrCreateInstanceAsync());
            await transfer.StartRegisterUserAsync("anna@example.com");
            await transfer.RegisterTokenAsync(token.TokenId, "gi-7Q2xK9mP");
            // The id of the record that exists only on the server; no local record carries it.
            var serverOnlyId = new Guid("7ec00000-0000-4000-8000-000000000001");
            var records = container.Resolve<IDataRecordService>();
            var draftId = await records.CreateDraftAsync(token);
            // The second draft is uploaded, then marked with the server's answer, so its local and
            // server entries should merge into one.
            var sentId = await records.CreateDraftAsync(token);
            var sent = await transfer.CreateRecordAsync(ServerDataRecord.Create(await records.GetEditableDataRecordAsync(token, sentId, true)),
                token.TokenId, token.Version);
            await records.UpdateAfterUploadAsync(token, sentId, sent);
            var entries = container.Resolve<IRecordEntryService>();
            var changes = new List<RecordEntryCacheChangedMessage>();
            // Collects every cache change message; disposing the subscription at the end stops
            // collecting.
            using var subscription = container.Resolve<IMvxMessenger>().Subscribe<RecordEntryCacheChangedMessage>(changes.Add);

            Assert.False(entries.IsCacheInitialized(token.TokenId));
            // Before any refresh the cache is not initialized, yet the two local drafts are
            // already listed from storage.
            Assert.Equal(2, (await entries.GetLocalOnlyEntriesAsync(token.TokenId)).Count);
            await entries.RefreshCachesAsync(token.TokenId);
            var all = await entries.GetEntriesFromCacheAsync(token.TokenId);

            Assert.True(entries.IsCacheInitialized(token.TokenId));
            // 3 = the unsent draft + the uploaded record listed once + the server-only record.
            Assert.Equal(3, all.Count);
            Assert.True(RecordFilter.IsDraft(all.Single(e => e.LocalRecordId == draftId)));
            Assert.Equal(sentId, Assert.Single(all, e => e.ServerRecordId == sent.RecordId).LocalRecordId);
            var serverEntry = Assert.IsType<ServerRecordEntry>(Assert.Single(all, e => e.ServerRecordId == serverOnlyId));
            Assert.Equal("Check plot B-12", serverEntry.Title);
            // A refresh announces itself with a null RecordId, meaning a change to the whole
            // token's list.
            Assert.Contains(changes, m => m.SmapTokenId == token.TokenId && m.RecordId == null);

            // A change of a local record reaches the cache without a refresh.
            var newDraftId = await records.CreateDraftAsync(token);
            // The new draft shows up with no refresh, and a message carries its id.
            Assert.NotNull(await entries.GetLocalOnlyEntryAsync(token.TokenId, newDraftId));
            Assert.Contains(changes, m => m.RecordId == newDraftId);
        }
    }
}
