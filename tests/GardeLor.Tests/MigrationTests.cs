using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using GardeLor.App.Core.Repo.Storage.Migrations;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// The migrator and its steps come from the IoC container built from the [Service] attributes of
    /// 004 and 009, as on a device; the device's file store and log are the [Service] classes below.
    /// </summary>
    public class MigrationTests : IDisposable
    {
        [Service(typeof(IMvxFileStore), ServiceBehaviour.Singleton)]
        [Service(typeof(IMvxFileStoreAsync), ServiceBehaviour.Singleton)]
        public class StoreUnderTest : MvxFileStore
        {
            public static string Root = "";
            public StoreUnderTest() : base(Root) { }
        }

        [Service(typeof(ILogService), ServiceBehaviour.Singleton)]
        public class ErrorLog : AbstractLogService
        {
            public List<string> Errors { get; } = new List<string>();
            protected override void LogError(ErrorLogEntry error) => Errors.Add(error.Exception?.ToString());
        }

        private static readonly Guid RuntimeId = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
        private static readonly Guid ServerRecordId = Guid.Parse("7c9e6679-7425-40de-944b-e07fc1f90ae7");
        private readonly string root;
        private readonly IocContainer ioc;

        public MigrationTests()
        {
            var folder = Path.Combine(Path.GetTempPath(), "gardelor-migration-" + Guid.NewGuid().ToString("N"));
            root = Path.Combine(folder, "store");
            StoreUnderTest.Root = root;
            CrossSettings.Current = new JsonFileSettings(Path.Combine(folder, "settings.json"));
            ioc = new IocContainer(ServiceScope.Runtime, new[]
            {
                typeof(Migrator).Assembly, typeof(IocContainer).Assembly, typeof(MigrationTests).Assembly
            });
        }

        public void Dispose()
        {
            ioc.Dispose();
            Directory.Delete(Path.GetDirectoryName(root)!, true);
        }

        // A store as version 0 left it: the runtime id in its own file, a form definition with pages
        // and sections lacking ids and pages lacking labels, an unzoned asset date and an input
        // default value, one sent record in the flat Data folder and its upload job.
        private void WriteOldStore()
        {
            Write("runtimeInstance.json", $"\"{RuntimeId}\"");
            Write("App/s1/smap.json", @"{""definition"":{""pages"":[
                {""sections"":[{""bricks"":[{""type"":""Input"",""defaultValue"":""abc""}]}, {""bricks"":[]}]}, {}]},
                ""logo"":{""asset"":{""assetUri"":""https://x/logo"",""lastModified"":""0001-01-01T00:00:00""}}}");
            Write("App/s1/Data/rec1.json", @"{""SendDate"":""2019-05-01T10:00:00Z"",""Values"":[]}");
            Write("Jobs/job1.json", $@"{{""DataRecordId"":""rec1"",""ServerRecordId"":""{ServerRecordId}"",
                ""ServerReceivedDate"":""2019-05-01T10:00:05Z"",""ServerCompletedDate"":""2019-05-01T10:00:06Z"",""ValidationErrors"":null}}");
        }

        private void Write(string path, string text)
        {
            var full = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full)!);
            File.WriteAllText(full, text);
        }

        // Dates stay as written (no DateTime parsing), as the steps read them.
        private JObject Read(string path)
        {
            using var reader = new JsonTextReader(File.OpenText(Path.Combine(root, path))) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }

        [Fact]
        public async Task MigratorRunsEveryStepOnAnOldStoreAndRecordsTheLastOne()
        {
            WriteOldStore();

            await ioc.Container.Resolve<Migrator>().RunMigrationsAsync();

            var settings = ioc.Container.Resolve<IMigrationSettings>();
            Assert.Equal(10, settings.LastRunnedMigration);
            Assert.Empty(((ErrorLog)ioc.Container.Resolve<ILogService>()).Errors);

            // V1: the runtime id moved into the settings.
            Assert.Equal(RuntimeId, settings.AppSettingsRuntimeId);
            Assert.False(File.Exists(Path.Combine(root, "runtimeInstance.json")));

            // V3, V4, V10 on the form definition.
            var smap = Read("App/s1/smap.json");
            var pages = (JArray)smap["definition"]["pages"];
            Assert.Equal("Formular", (string)pages[0]["label"]);
            Assert.Equal("AboutPage", (string)pages[1]["type"]);
            Assert.All(pages[0]["sections"], section => Assert.NotNull((string)section["brickId"]));
            Assert.Equal("0001-01-01T00:00:00Z", (string)smap["logo"]["asset"]["lastModified"]);
            var input = (JObject)pages[0]["sections"][0]["bricks"][0];
            Assert.Null(input["defaultValue"]);
            Assert.Equal("abc", (string)input["valueSource"]["valueFormula"]["value"]);

            // V7 then V8: the flat record became DataRecords/<id>/record.json with its job's server state.
            Assert.False(File.Exists(Path.Combine(root, "App/s1/Data/rec1.json")));
            Assert.False(Directory.Exists(Path.Combine(root, "Jobs")));
            var record = Read("App/s1/Data/DataRecords/rec1/record.json");
            Assert.Equal(ServerRecordId, (Guid)record["ServerRecordId"]);
            Assert.Equal(RuntimeId, (Guid)record["RuntimeInstanceId"]);
            Assert.Equal(0, (int)record["Revision"]);
            Assert.False(File.Exists(Path.Combine(root, "App/s1/Data/DataRecords/rec1/draft.json")));
        }

        [Fact]
        public async Task MigratorRunsOnlyTheStepsAfterTheRecordedOne()
        {
            WriteOldStore();
            ioc.Container.Resolve<IMigrationSettings>().LastRunnedMigration = 9;

            await ioc.Container.Resolve<Migrator>().RunMigrationsAsync();

            Assert.Equal(10, ioc.Container.Resolve<IMigrationSettings>().LastRunnedMigration);
            var page = Read("App/s1/smap.json")["definition"]["pages"][0];
            Assert.Null(page["label"]);
            Assert.Equal("abc", (string)page["sections"][0]["bricks"][0]["valueSource"]["valueFormula"]["value"]);
            Assert.True(File.Exists(Path.Combine(root, "runtimeInstance.json")));
            Assert.True(File.Exists(Path.Combine(root, "App/s1/Data/rec1.json")));
        }
    }
}
