/*
 * Builds the app's brick modules from form definitions through its IoC container and checks how
 * they behave, with the device services replaced by fakes. Most tests write a definition into the
 * package repo, create a draft record for it, open that record as an owned smap module, then set
 * values or trigger actions on the modules. They check module types, values read back after
 * reopening, validation error names, or repeat group iterations. The constructor switches to the
 * invariant culture and builds a container rooted in a fresh temp folder; Dispose undoes both. One
 * test drives the location service through a hand-written watcher instead of the container.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac;
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.BrickModules.NumberBrick;
using GardeLor.App.Core.Services.BrickModules.RepeaterGroup;
using GardeLor.App.Core.Services.BrickWorker.Location;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Reactive;
using GardeLor.Backend.Stub;
using MvvmCross.Plugin.Location;
using Newtonsoft.Json.Linq;
using Xunit;
using Fake = GardeLor.Tests.QueueTests.Fake;

namespace GardeLor.Tests
{
    /// <summary>
    /// The brick modules of 007 as BrickModuleFactory builds them for an opened record, on the
    /// container of <see cref="ServicesTests"/>; the device services are fakes.
    /// </summary>
    [Collection("IocContainer.Current")]
    public class BrickModuleTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own storage folder,
        /// which Dispose deletes again.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "gardelor-bricks-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// StoreAsync and OpenAsync both key on this TokenId, and StoreAsync writes the same "1.1"
        /// version, so the package, the draft and the opened module all refer to one form.
        /// </summary>
        private readonly BackendTokenDescriptor token = new() { TokenId = Guid.NewGuid(), Version = new VersionInfo(1, 1), Name = "Garden Inspection" };
        private readonly IContainer container;
        /// <summary>
        /// Captured before the constructor changes the culture, so Dispose can put back whatever
        /// the test runner had.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Runs before every test; the culture must be set before any module parses text such as
        /// "2.5", or a comma-decimal culture would read it differently.
        /// </summary>
        public BrickModuleTests()
        {
            // Number text is parsed in the current culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The callback adds the fake device services to the container that ServicesTests
            // builds for this root folder and token.
            container = ServicesTests.BuildContainer(root, token, builder =>
            {
                builder.RegisterInstance(Fake.Of<IBarcodeScannerService>()).As<IBarcodeScannerService>();
                builder.RegisterInstance(Fake.Of<IAudioService>()).As<IAudioService>();
                builder.RegisterInstance(Fake.Of<IUserDialogs>()).As<IUserDialogs>();
                builder.RegisterInstance(Fake.Of<GardeLor.App.Core.Services.BrickWorker.Location.ILocationWatcher>()).As<GardeLor.App.Core.Services.BrickWorker.Location.ILocationWatcher>();
            });
        }

        /// <summary>
        /// Restores the culture first, then releases the container, and only then removes the files
        /// it may still have been writing.
        /// </summary>
        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            container.Dispose();
            // The folder may never have been created if a test failed early, hence the existence
            // check; the recursive delete also removes record files and attachments.
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        /// <summary>The seeded Garden Inspection 1.1 definition, which uses all 34 brick types.</summary>
        private static JObject GardenInspection()
        {
            // The seeded form ships as an embedded resource of the backend assembly; if the name
            // does not match, the null stream makes the reader throw.
            using var stream = typeof(BackendHost).Assembly.GetManifestResourceStream("data/smaps/garden-inspection.json")!;
            // Dates stay strings, as the app's NodaTime converters expect them.
            using var reader = new Newtonsoft.Json.JsonTextReader(new StreamReader(stream)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None };
            var seed = JObject.Load(reader);
            // Single throws unless exactly one version entry reads "1.1"; only that entry's
            // Definition object is returned, not the whole seed.
            return (JObject)seed["Versions"]!.Single(v => (string?)v["Version"] == "1.1")["Definition"]!;
        }

        /// <summary>A form page with one section holding the given bricks.</summary>
        private static JObject Compact(params string[] bricks) => JObject.Parse(
            "{\"FormatVersion\":1,\"Pages\":[{\"Type\":\"Page\",\"BrickId\":\"page\",\"Label\":\"Page\",\"Sections\":[" +
            "{\"Type\":\"Section\",\"BrickId\":\"sec\",\"Bricks\":[" + string.Join(",", bricks) + "]}]}]}");

        /// <summary>
        /// The package must be stored before the draft is created, because the loader creates the
        /// draft for the token's stored definition; returns the new record's id.
        /// </summary>
        private async Task<Guid> StoreAsync(JObject definition)
        {
            await container.Resolve<ISmapPackageRepo>().WriteAsync(new JObject
            {
                ["Token"] = new JObject { ["TokenId"] = token.TokenId, ["Version"] = "1.1", ["Name"] = token.Name },
                ["Definition"] = definition
            });
            return await container.Resolve<ISmapLoader>().CreateDraftDataRecordAsync(token);
        }

        /// <summary>
        /// The caller disposes the Owned wrapper, which releases the module together with the
        /// lifetime scope it was resolved in.
        /// </summary>
        private Task<Owned<ISmapModule>> OpenAsync(Guid recordId) => container.Resolve<ISmapLoader>().CreateSmapModuleAsync(token.TokenId, recordId);

        /// <summary>
        /// Walks every section of every page recursively, so it returns only the modules that exist
        /// right now; a repeat group's inner bricks appear only after an iteration has been added.
        /// </summary>
        private static List<IBrickModule> AllModules(ISmapModule smap) =>
            smap.SmapPages.SelectMany(p => p.Sections).GetChildModulesRecursive().ToList();

        /// <summary>
        /// Single fails on a missing or duplicated brick id, and IsType then requires the module to
        /// be exactly the expected class.
        /// </summary>
        private static T Module<T>(ISmapModule smap, string brickId) where T : IBrickModule =>
            Assert.IsType<T>(AllModules(smap).Single(m => m.Brick.BrickId == brickId));

        /// <summary>
        /// ErrorList is non-public, so reflection reads it; the result is the error class names in
        /// list order, and an empty list yields an empty array, which the tests join into "".
        /// </summary>
        private static string[] Errors(IBrickModule module) =>
            ((IEnumerable<IModuleValidationError>)module.GetType().GetProperty("ErrorList", BindingFlags.NonPublic | BindingFlags.Instance)!
                .GetValue(module)!).Select(e => e.GetType().Name).ToArray();

        /// <summary>
        /// Eleven bytes in all; the reopened signature's stored size of 11 comes from this stream.
        /// </summary>
        private static MemoryStream Png() => new(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 });

        [Fact]
        public async Task DefinitionWithEveryBrickTypeBuildsOneModuleOfItsTypePerBrick()
        {
            var definition = GardenInspection();
            using var owned = await OpenAsync(await StoreAsync(definition));
            var smap = owned.Value;
            // The iteration's bricks get modules once the repeat group has an iteration.
            Module<RepeatGroupBrickModule>(smap, "beds").AddEmptyIteration();

            // Pages are excluded because AllModules starts from sections, so page objects never
            // become modules in that list.
            var pageTypes = new[] { "Page", "ContentPage", "AboutPage", "PrivacyPage" };
            // Every JSON object in the definition that has both a BrickId and a Type counts as a
            // brick, however deeply it is nested.
            var bricks = definition.Descendants().OfType<JObject>().Where(b => b["BrickId"] != null && b["Type"] != null && !pageTypes.Contains((string?)b["Type"])).ToList();
            var modules = AllModules(smap).Where(m => !m.Brick.BrickId.Contains('.')).ToList(); // without the groups' label bricks
            var moduleTypeByBrickType = new Dictionary<string, Type>
            {
                ["Section"] = typeof(SectionBrickModule), ["SimpleGroup"] = typeof(GroupBrickModule), ["RepeatGroup"] = typeof(RepeatGroupBrickModule),
                ["StaticText"] = typeof(StaticTextBrickModule), ["Input"] = typeof(InputBrickModule), ["Date"] = typeof(GardeLor.App.Core.Services.BrickModules.DateBrick.DateBrickModule),
                ["Select"] = typeof(SelectboxBrickModule), ["MultiSelect"] = typeof(MultiSelectboxBrickModule), ["Checkbox"] = typeof(CheckboxBrickModule),
                ["Mail"] = typeof(EmailBrickModule), ["ScanCode"] = typeof(ScanCodeBrickModule), ["Hyperlink"] = typeof(HyperlinkBrickModule),
                ["PhoneCall"] = typeof(PhoneCallBrickModule), ["GpsPosition"] = typeof(GpsPositionBrickModule), ["Rating"] = typeof(RatingBrickModule),
                ["Separator"] = typeof(SeparatorBrickModule), ["StaticImage"] = typeof(StaticImageBrickModule), ["StaticAttachment"] = typeof(StaticAttachmentBrickModule),
                ["Photo"] = typeof(PhotoBrickModule), ["Attachment"] = typeof(GardeLor.App.Core.Services.BrickModules.Attachment.AttachmentBrickModule),
                ["AudioRecord"] = typeof(AudioRecordBrickModule), ["Sketch"] = typeof(SketchBrickModule), ["Number"] = typeof(NumberBrickModule),
                ["ResultNumber"] = typeof(ResultNumberBrickModule), ["ResultText"] = typeof(ResultTextBrickModule), ["ResultPeriod"] = typeof(ResultPeriodBrickModule),
                ["DataRecordSelect"] = typeof(DataSetBrickModule), ["Timestamp"] = typeof(TimestampBrickModule), ["Signature"] = typeof(SignatureBrickModule),
                ["SendReportMail"] = typeof(SendReportMailBrickModule)
            };

            // Thirty-four distinct Type values in the definition, the four page types included.
            Assert.Equal(34, definition.Descendants().OfType<JObject>().Select(b => (string?)b["Type"]).Where(t => t != null).Distinct().Count());
            // One smap page per page type listed above, so the definition must hold exactly four
            // pages.
            Assert.Equal(pageTypes.Length, smap.SmapPages.Count);
            // Sorting both id lists makes the comparison order-free, while a brick without a
            // module or a module built twice still shows as a difference.
            Assert.Equal(bricks.Select(b => (string)b["BrickId"]!).OrderBy(id => id), modules.Select(m => m.Brick.BrickId).OrderBy(id => id));
            // A brick type missing from the dictionary throws KeyNotFoundException, so every type
            // used in the definition must be mapped.
            Assert.All(bricks, b => Assert.IsType(moduleTypeByBrickType[(string)b["Type"]!], modules.Single(m => m.Brick.BrickId == (string)b["BrickId"]!)));
            await smap.Data.SaveAsync(); // lets the save started by the change finish before the module is disposed
        }

        [Fact]
        public async Task ValuesSetThroughTheModulesLandInTheRecordAndAreReadBack()
        {
            // The record is stored once and opened twice: first to write through the modules, then
            // again to prove the values come back from storage.
            var recordId = await StoreAsync(GardenInspection());
            using (var owned = await OpenAsync(recordId))
            {
                var smap = owned.Value;
                Module<InputBrickModule>(smap, "plot").Value = "B-12";
                // DisplayValue is text, parsed in the invariant culture set by the constructor, so
                // "2.5" means two and a half.
                Module<NumberBrickModule>(smap, "count").DisplayValue = "12";
                Module<NumberBrickModule>(smap, "price").DisplayValue = "2.5";
                Module<SelectboxBrickModule>(smap, "condition").Value = "Poor";
                Module<MultiSelectboxBrickModule>(smap, "crops").SetSelectedItems(new List<string> { "Tomato", "Carrot" });
                Module<CheckboxBrickModule>(smap, "has-damage").Value = true;
                Module<EmailBrickModule>(smap, "contact").Value = "anna@example.com";
                Module<ScanCodeBrickModule>(smap, "tag").Value = "GL123456";
                Module<RatingBrickModule>(smap, "rating").Value = 4;
                Module<TimestampBrickModule>(smap, "signed-at").SetTimestampNow();
                // Both file bricks copy the stream into a file of the record; they are awaited so
                // the files exist before the save.
                await Module<SignatureBrickModule>(smap, "signature").SaveResult(Png());
                await Module<SketchBrickModule>(smap, "damage-sketch").SaveResultAsync(Png());
                var beds = Module<RepeatGroupBrickModule>(smap, "beds");
                // The iteration must exist before its bed-name module can be found in Iterations.
                beds.AddEmptyIteration();
                ((InputBrickModule)beds.Iterations.Single().Modules.Single(m => m.Brick.BrickId == "bed-name")).Value = "North";
                // Saving here persists the changes and waits for any save in flight, so RecordData
                // is complete and the first module can be disposed.
                await smap.Data.SaveAsync();

                var fields = smap.Data.RecordData.Select(f => f.BrickId).ToList();
                // Superset leaves room for fields of other bricks; it only requires every listed
                // brick id to have a stored field.
                Assert.Superset(new HashSet<string> { "plot", "count", "price", "total", "condition", "crops", "has-damage", "contact", "tag", "rating", "signed-at", "signature", "damage-sketch", "beds" }, fields.ToHashSet());
                // The report mail is calculated from the contact and the plot.
                var mail = Module<SendReportMailBrickModule>(smap, "report-mail");
                // Recipients, subject and body are computed from the contact and plot values set
                // above, not typed into the mail brick.
                Assert.Equal(new[] { "anna@example.com" }, mail.Recipients.Select(r => (string)r));
                Assert.Equal("Inspection B-12", mail.Subject);
                Assert.Equal("The report is attached.", mail.Body);
            }

            // The first owned module has been disposed, so this instance builds its state from the
            // stored record alone.
            using var reopened = await OpenAsync(recordId);
            var again = reopened.Value;
            Assert.Equal("B-12", Module<InputBrickModule>(again, "plot").Value);
            Assert.Equal(12, Module<NumberBrickModule>(again, "count").Number);
            // 30 equals the count 12 times the price 2.5 set above, recomputed on reopening.
            Assert.Equal(30, ((IValueRetriever<double?>)Module<ResultNumberBrickModule>(again, "total")).GetValue());
            Assert.Equal("Poor", Module<SelectboxBrickModule>(again, "condition").Value);
            Assert.Equal(new[] { "Tomato", "Carrot" }, Module<MultiSelectboxBrickModule>(again, "crops").DataField.Values);
            Assert.True(Module<CheckboxBrickModule>(again, "has-damage").Value);
            Assert.Equal("anna@example.com", Module<EmailBrickModule>(again, "contact").Value);
            Assert.Equal("GL123456", Module<ScanCodeBrickModule>(again, "tag").Value);
            Assert.Equal(4, Module<RatingBrickModule>(again, "rating").Value);
            Assert.NotNull(Module<TimestampBrickModule>(again, "signed-at").DataField);
            var signature = Module<SignatureBrickModule>(again, "signature");
            var sketch = Module<SketchBrickModule>(again, "damage-sketch");
            // The tuple compares the content type and byte size in one assertion; 11 is the length
            // of the Png stream.
            Assert.Equal(("image/png", 11), (signature.DataField.ContentType, signature.DataField.Size));
            Assert.True(File.Exists(signature.FilePath));
            Assert.True(File.Exists(sketch.FilePath));
            Assert.EndsWith(".png", sketch.DataField.FileName);
            Assert.NotNull(sketch.BackgroundImageFilePath);
            var bed = Assert.Single(Module<RepeatGroupBrickModule>(again, "beds").Iterations);
            Assert.Equal("North", ((InputBrickModule)bed.Modules.Single(m => m.Brick.BrickId == "bed-name")).Value);

            // Resetting the signature removes its field and its file.
            var signaturePath = signature.FilePath;
            // Resetting clears the data field and deletes the stored file, which the next two
            // assertions check.
            await signature.ResetBrickAsync();
            Assert.Null(signature.DataField);
            Assert.False(File.Exists(signaturePath));
            // Persists the reset before the reopened module is disposed.
            await again.Data.SaveAsync();
        }

        /// <summary>
        /// Each row gives a single-brick definition, the value to enter (null means leave the brick
        /// untouched) and the error class names expected in order, comma-joined, with "" meaning
        /// valid. With NumberType 0, "2.5" gives NumberNotAnIntError; with NumberType 1, "999.5" is
        /// accepted. The last two ResultNumber rows compute 1e308 × 10, which overflows a double to
        /// infinity, and 6 ÷ 3 = 2, which is valid.
        /// </summary>
        [Theory]
        // required
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"IsRequired\":true,\"NumberType\":0}", null, "BrickValueRequiredError")]
        [InlineData("{\"Type\":\"Rating\",\"BrickId\":\"x\",\"IsRequired\":true,\"MaxRatingCount\":5}", null, "BrickValueRequiredError")]
        [InlineData("{\"Type\":\"Rating\",\"BrickId\":\"x\",\"IsRequired\":true,\"MaxRatingCount\":5}", "9", "")]
        [InlineData("{\"Type\":\"ScanCode\",\"BrickId\":\"x\",\"IsRequired\":true}", null, "BrickValueRequiredError")]
        [InlineData("{\"Type\":\"Timestamp\",\"BrickId\":\"x\",\"IsRequired\":true}", null, "TimeStampRequiredError")]
        [InlineData("{\"Type\":\"Timestamp\",\"BrickId\":\"x\",\"IsRequired\":true}", "now", "")]
        [InlineData("{\"Type\":\"Signature\",\"BrickId\":\"x\",\"IsRequired\":true}", null, "BrickValueRequiredError")]
        [InlineData("{\"Type\":\"Signature\",\"BrickId\":\"x\",\"IsRequired\":true}", "png", "")]
        // range (a typed number; a calculated one that is no finite number)
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":0,\"RangeFrom\":0,\"RangeTo\":1000}", "1001", "NumberNotInRangeError")]
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":0,\"RangeFrom\":0,\"RangeTo\":1000}", "-1", "NumberNotInRangeError")]
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":0,\"RangeFrom\":0,\"RangeTo\":1000}", "2.5", "NumberNotAnIntError")]
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":0,\"RangeFrom\":0,\"RangeTo\":1000}", "abc", "NotANumberError")]
        [InlineData("{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":1,\"RangeFrom\":0,\"RangeTo\":1000}", "999.5", "")]
        [InlineData("{\"Type\":\"ResultNumber\",\"BrickId\":\"x\",\"ValueSource\":{\"ValueFormula\":{\"type\":\"numbercalc\",\"Op\":\"Div\",\"V\":[{\"type\":\"number\",\"Value\":1},{\"type\":\"number\",\"Value\":0}]}}}", null, "NotANumberError")]
        [InlineData("{\"Type\":\"ResultNumber\",\"BrickId\":\"x\",\"ValueSource\":{\"ValueFormula\":{\"type\":\"numbercalc\",\"Op\":\"Mul\",\"V\":[{\"type\":\"number\",\"Value\":1e308},{\"type\":\"number\",\"Value\":10}]}}}", null, "NumberIsInfinityError")]
        [InlineData("{\"Type\":\"ResultNumber\",\"BrickId\":\"x\",\"ValueSource\":{\"ValueFormula\":{\"type\":\"numbercalc\",\"Op\":\"Div\",\"V\":[{\"type\":\"number\",\"Value\":6},{\"type\":\"number\",\"Value\":3}]}}}", null, "")]
        // pattern
        [InlineData("{\"Type\":\"ScanCode\",\"BrickId\":\"x\",\"ValidationPattern\":\"^GL\\\\d{6}$\"}", "XY1", "RegexMismatchError")]
        [InlineData("{\"Type\":\"ScanCode\",\"BrickId\":\"x\",\"ValidationPattern\":\"^GL\\\\d{6}$\"}", "GL123456", "")]
        // selection
        [InlineData("{\"Type\":\"Select\",\"BrickId\":\"x\",\"IsRequired\":true,\"SelectItems\":[\"Good\",\"Poor\"]}", null, "SelectionRequiredError")]
        [InlineData("{\"Type\":\"Select\",\"BrickId\":\"x\",\"IsRequired\":true,\"SelectItems\":[\"Good\",\"Poor\"]}", "Poor", "")]
        [InlineData("{\"Type\":\"MultiSelect\",\"BrickId\":\"x\",\"IsRequired\":true,\"SelectItems\":[\"Tomato\",\"Basil\"]}", "", "SelectionRequiredError")]
        [InlineData("{\"Type\":\"MultiSelect\",\"BrickId\":\"x\",\"IsRequired\":true,\"SelectItems\":[\"Tomato\",\"Basil\"]}", "Basil,Tomato", "")]
        public async Task ValidatorReportsTheRuleTheValueBreaks(string brick, string? value, string expectedErrors)
        {
            // Compact wraps the brick in one page and one section, so "x" is the only brick the
            // form holds.
            using var owned = await OpenAsync(await StoreAsync(Compact(brick)));
            var module = AllModules(owned.Value).Single(m => m.Brick.BrickId == "x");

            // A null value exercises the empty state, where the required rules must fire without
            // any input.
            if (value != null)
            {
                // For Timestamp and Signature only the presence of a value matters; the row's text
                // is ignored and the brick is filled by its own action.
                switch (module)
                {
                    case NumberBrickModule number: number.DisplayValue = value; break;
                    case RatingBrickModule rating: rating.Value = long.Parse(value); break;
                    case ScanCodeBrickModule scanCode: scanCode.Value = value; break;
                    case TimestampBrickModule timestamp: timestamp.SetTimestampNow(); break;
                    case SignatureBrickModule signature: await signature.SaveResult(Png()); break;
                    case SelectboxBrickModule select: select.Value = value; break;
                    // Splitting with RemoveEmptyEntries turns "" into an empty selection, which is
                    // how the required multi-select row gets its SelectionRequiredError.
                    case MultiSelectboxBrickModule multi: multi.SetSelectedItems(value.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()); break;
                }
            }

            // Comparing the joined names checks both which rules fired and their order.
            Assert.Equal(expectedErrors, string.Join(",", Errors(module)));
            // IsValid must agree with the error list: true exactly when no error is listed.
            Assert.Equal(expectedErrors == "", ((IBrickModuleWithValidation)module).IsValid);
            await owned.Value.Data.SaveAsync();
        }

        [Fact]
        public async Task CalculatedNumberReadsBackWhateverTheDisplayLanguage()
        {
            // Only the UI culture becomes German; the current culture stays invariant from the
            // constructor, so the module's formatting and parsing must not depend on the display
            // language.
            var uiCulture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                // The formula divides 7 by 2; the expected 3.5 lies inside the 0 to 10 range, so
                // no range error is expected.
                using var owned = await OpenAsync(await StoreAsync(Compact(
                    "{\"Type\":\"Number\",\"BrickId\":\"x\",\"NumberType\":1,\"RangeFrom\":0,\"RangeTo\":10,\"ValueSource\":{\"ValueFormula\":" +
                    "{\"type\":\"numbercalc\",\"Op\":\"Div\",\"V\":[{\"type\":\"number\",\"Value\":7},{\"type\":\"number\",\"Value\":2}]}}}")));
                var number = Module<NumberBrickModule>(owned.Value, "x");

                Assert.Equal(3.5, number.Number);
                Assert.Empty(Errors(number));
                await owned.Value.Data.SaveAsync();
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave later tests running
                // with a German UI culture.
                CultureInfo.CurrentUICulture = uiCulture;
            }
        }

        /// <summary>
        /// A watcher whose readings and errors the test raises by hand; StartAsync and Stop do
        /// nothing.
        /// </summary>
        private sealed class DeviceLocation : ILocationWatcher
        {
            public event Action<MvxGeoLocation?>? Location;
            public event Action<MvxLocationError?>? Error;
            public Task StartAsync(MvxLocationOptions mvxLocationOptions) => Task.CompletedTask;
            public void Stop() { }

            public async Task RaiseAsync(MvxGeoLocation? location, MvxLocationError? error = null)
            {
                // Polls up to 100 times every 10 ms, about a second, until something subscribes to
                // Location; only that event is checked, and if nobody subscribes the reading is
                // dropped by the null-conditional invoke.
                for (var i = 0; Location == null && i < 100; i++) await Task.Delay(10); // until the connection listens
                // An error takes precedence over the reading, so a call with an error never raises
                // Location.
                if (error != null) Error?.Invoke(error); else Location?.Invoke(location);
            }
        }

        [Fact]
        public async Task LocatingAgainAfterAWatcherErrorWaitsPastAnEmptyReadingForAFix()
        {
            var device = new DeviceLocation();
            // The service reads the fake watcher through a LocationWatcherConnection, with the
            // app's scheduler provider.
            var locationService = new LocationService(new LocationWatcherConnection(device), new SchedulerProvider());
            var fix = new MvxGeoLocation { Coordinates = { Latitude = 48.1, Longitude = 11.6, Accuracy = 5 } };

            // ToTask subscribes at once, so the locate request is already waiting when the error
            // is raised.
            var denied = locationService.Locate(10, TimeSpan.FromSeconds(5)).ToTask();
            await device.RaiseAsync(null, new MvxLocationError(MvxLocationErrorCode.PermissionDenied));
            // The permission error surfaces as an MvxLocationException on the first request.
            await Assert.ThrowsAsync<MvxLocationException>(() => denied);

            // A second request after the failed one must still work; the null reading raised first
            // must not end it, and the later fix is returned as the very same object.
            var located = locationService.Locate(10, TimeSpan.FromSeconds(5)).ToTask();
            await device.RaiseAsync(null);
            await device.RaiseAsync(fix);
            Assert.Same(fix, await located);
        }

        [Fact]
        public async Task RepeatGroupAddsIterationsUpToItsLimitAndDeletesThem()
        {
            // MaxItemCount 2 caps the iterations, and IsRequired makes an empty group invalid.
            using var owned = await OpenAsync(await StoreAsync(Compact(
                "{\"Type\":\"RepeatGroup\",\"BrickId\":\"beds\",\"ItemLabel\":\"Bed\",\"MaxItemCount\":2,\"IsRequired\":true," +
                "\"Bricks\":[{\"Type\":\"Input\",\"BrickId\":\"bed-name\",\"LineBreakMode\":1}]}")));
            var beds = Module<RepeatGroupBrickModule>(owned.Value, "beds");
            var changes = 0;
            // Counts every change to the iteration list; additions and deletions both raise it.
            beds.IterationListChanged += (_, _) => changes++;
            // With no iteration yet, the required rule fails.
            Assert.Equal("BrickValueRequiredError", string.Join(",", Errors(beds)));

            beds.AddEmptyIteration();
            beds.AddEmptyIteration();
            // The third call changes nothing: still two iterations and only two change events, as
            // the assertions below show.
            beds.AddEmptyIteration(); // over the limit: ignored
            ((InputBrickModule)beds.Iterations.ElementAt(1).Modules.Single()).Value = "South";

            Assert.True(beds.IterationLimitReached);
            Assert.Equal(new[] { 0, 1 }, beds.Iterations.Select(i => i.Index));
            Assert.Equal(2, changes);
            // The group's data field holds one entry per iteration.
            Assert.Equal(2, beds.DataField.Values.Count);
            Assert.Empty(Errors(beds));

            // Deleting the first iteration renumbers the remaining one to index 0 while keeping
            // its "South" value.
            beds.DeleteIteration(0);

            var remaining = Assert.Single(beds.Iterations);
            Assert.Equal(0, remaining.Index);
            Assert.Equal("South", ((InputBrickModule)remaining.Modules.Single()).Value);
            Assert.False(beds.IterationLimitReached);
            // The group's data field now holds one iteration whose single field is the South text.
            Assert.Equal("South", ((StringDataField)Assert.Single(Assert.Single(beds.DataField.Values))).Value);

            beds.DeleteIteration(0);
            Assert.Empty(beds.Iterations);
            // Once the last iteration is gone the group's data field is null, not an empty list.
            Assert.Null(beds.DataField);
            // Four changes: the two accepted additions and the two deletions.
            Assert.Equal(4, changes);
            await owned.Value.Data.SaveAsync();
        }
    }
}
