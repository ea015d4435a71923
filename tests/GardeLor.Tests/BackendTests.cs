using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract.Impl;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.Backend.Stub;
using Microsoft.AspNetCore.Builder;
using NodaTime;
using Plugin.Settings;
using Xunit;
using Fake = GardeLor.Tests.QueueTests.Fake;

namespace GardeLor.Tests
{
    /// <summary>
    /// The client as the app builds it (ServicesTests.BuildContainer: 005's TransferManager and
    /// HttpsCommunicator, 008's RuntimeInitializer over 003's RuntimeRepo on a temp-folder file store,
    /// the console host's device stand-ins) against the backend stand-in (stubs/Backend) started
    /// in-process on a free loopback port, found through AppConfiguration's GARDELOR_BACKEND_URL override.
    /// </summary>
    [Collection("IocContainer.Current")]
    public class BackendTests : IAsyncLifetime
    {
        /// <summary>
        /// GardenToken is registered with GardenSecurityId, or with an empty code in the first
        /// test; DemoToken appears only in the refused wrong-code registration.
        /// </summary>
        private static readonly Guid GardenToken = new("6f1c2d3e-0000-4000-8000-000000000001");
        private static readonly Guid DemoToken = new("6f1c2d3e-0000-4000-8000-000000000002");
        private const string GardenSecurityId = "gi-7Q2xK9mP";
        /// <summary>
        /// Version 1.1 of the garden form is passed with every record call and expected back in
        /// ping and record results.
        /// </summary>
        private static readonly VersionInfo GardenVersion = new(1, 1);

        /// <summary>
        /// Set in InitializeAsync, then stopped and disposed in DisposeAsync.
        /// </summary>
        private WebApplication backend;
        /// <summary>
        /// Captured when xUnit builds the instance for a test, before any NewClient replaces
        /// CrossSettings.Current, so that DisposeAsync can put the original back.
        /// </summary>
        private readonly Plugin.Settings.Abstractions.ISettings settings = CrossSettings.Current;
        /// <summary>
        /// Holds every container and folder NewClient made, so DisposeAsync can clean them up even
        /// after a failed assertion.
        /// </summary>
        private readonly List<(IContainer Container, string Root)> clients = new();

        public async Task InitializeAsync()
        {
            var (app, baseAddress) = await BackendHost.StartAsync();
            backend = app;
            // This must be set before NewClient builds a container, since the client finds the
            // backend through this variable.
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, BackendHost.ApiEndpoint(baseAddress));
        }

        public async Task DisposeAsync()
        {
            foreach (var (container, root) in clients)
            {
                container.Dispose();
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
            CrossSettings.Current = settings;
            Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, null);
            await backend.StopAsync();
            await backend.DisposeAsync();
        }

        /// <summary>A new device: its own data folder and settings; the log keeps errors and warnings.</summary>
        private (ITransferManager Transfer, IRuntimeInitializer Runtime, (List<object> Errors, List<object> Warnings) Log) NewClient()
        {
            // A fresh GUID-named folder per client means two devices in one test share neither
            // data nor settings files.
            var root = Path.Combine(Path.GetTempPath(), "gardelor-backend-" + Guid.NewGuid().ToString("N"));
            // Replaces the static settings for everything resolved afterwards; a second NewClient
            // in the same test replaces them again.
            CrossSettings.Current = new JsonFileSettings(Path.Combine(root, "settings.json"));
            var log = (Errors: new List<object>(), Warnings: new List<object>());
            var token = new BackendTokenDescriptor { TokenId = GardenToken, Version = GardenVersion };
            // The extra registration adds a fake ILogService. Its Error and Warning calls record
            // their first argument into the log lists.
            var container = ServicesTests.BuildContainer(root, token, builder => builder.RegisterInstance(Fake.Of<ILogService>(
                ("Error", a => { log.Errors.Add(a[0]); return null; }), ("Warning", a => { log.Warnings.Add(a[0]); return null; }))).As<ILogService>());
            clients.Add((container, root));
            return (container.Resolve<ITransferManager>(), container.Resolve<IRuntimeInitializer>(), log);
        }

        /// <summary>Hello ping (with the key exchange), account link and registration of the garden form.</summary>
        private static async Task<HelloPing> ConnectAsync(ITransferManager transfer, IRuntimeInitializer runtime)
        {
            // The ping comes first and performs the key exchange, which the first test shows
            // changes the static key. The account link follows, then the registration of the
            // garden form with its security id.
            var ping = await transfer.HelloPingAsync(await runtime.GetOrCreateInstanceAsync());
            await transfer.StartRegisterUserAsync("anna@example.com");
            await transfer.RegisterTokenAsync(GardenToken, GardenSecurityId);
            return ping;
        }

        /// <summary>
        /// Builds a record at revision 0 with a text field and one photo field whose file has not
        /// been sent. Size 5 matches the five bytes of "photo" that the record test uploads, and
        /// the backend lists fileId as missing until then.
        /// </summary>
        private static ServerDataRecord NewRecord(string plot, Guid fileId)
        {
            // One instant serves for both client dates.
            var now = SystemClock.Instance.GetCurrentInstant();
            return new ServerDataRecord
            {
                ClientCreatedDate = now,
                ClientModifiedDate = now,
                Title = "Plot " + plot,
                Revision = 0,
                Meta = new RecordMetaData(),
                Data = new List<IDataField>
                {
                    new StringDataField("plot") { Value = plot },
                    new SingleFileDataField("damage-photo")
                    {
                        FileId = fileId, FileName = "damage.jpg", ContentType = "image/jpeg", CheckSum = "",
                        Size = 5, Timestamp = now,
                    },
                },
            };
        }

        [Fact]
        public async Task KeyExchangeHappensOnceAndThePingListsTheRegisteredForm()
        {
            var (transfer, runtime, log) = NewClient();
            // This is the key held locally before any contact with the backend.
            var installedKey = await runtime.GetStaticSecurityKeyAsync();

            var first = await transfer.HelloPingAsync(await runtime.GetOrCreateInstanceAsync());
            Assert.NotEqual(installedKey, await runtime.GetStaticSecurityKeyAsync()); // the exchange registers a new static key
            await transfer.StartRegisterUserAsync("anna@example.com");
            // An empty security code is accepted for the garden form here, while the demo form
            // rejects "wrong" further down.
            await transfer.RegisterTokenAsync(GardenToken, "");
            // The second ping follows the link and registration, so it lists the form and the
            // account link.
            var second = await transfer.HelloPingAsync(await runtime.GetOrCreateInstanceAsync());

            // Requires exactly one warning equal to this text, though others may exist: the key is
            // reset only by the first ping.
            Assert.Single(log.Warnings, "StaticSecurityKey deleted"); // 003 Settings' notice of RuntimeRepo's key reset
            Assert.NotNull(first.DynamicKeyExchange?.DynamicKey);
            // Nothing is registered at the first ping, so it lists no active form.
            Assert.Empty(first.ActiveToken);
            var token = Assert.Single(second.ActiveToken);
            Assert.Equal(GardenToken, token.TokenId);
            Assert.Equal(GardenVersion, token.Version);
            Assert.Equal("anna@example.com", token.UserEmail);
            Assert.Equal(1, token.OpenTasksCount); // the seeded task held by no device
            Assert.True(token.FeaturePermissions.Tasks.CanForward);
            Assert.Contains(second.UserLinks, l => l.Email == "anna@example.com" && !l.IsPending);

            // A wrong security code and an unknown token id are refused with different exception
            // types.
            var wrongCode = await Assert.ThrowsAsync<InvalidSecurityCodeException>(() => transfer.RegisterTokenAsync(DemoToken, "wrong"));
            Assert.NotNull(wrongCode);
            await Assert.ThrowsAsync<InvalidTokenException>(() => transfer.RegisterTokenAsync(Guid.NewGuid(), "x"));
        }

        [Fact]
        public async Task RecordIsCreatedItsFileUploadedAndCommitted()
        {
            var (transfer, runtime, log) = NewClient();
            await ConnectAsync(transfer, runtime);
            var fileId = Guid.NewGuid();
            var fileBytes = Encoding.ASCII.GetBytes("photo");

            // Creating moves the revision from the sent 0 to 1 and records this runtime as owner.
            // The photo's fileId is missing because nothing has been uploaded yet.
            var created = await transfer.CreateRecordAsync(NewRecord("A-1", fileId), GardenToken, GardenVersion);
            Assert.Equal(await runtime.GetOrCreateRuntimeIdAsync(), created.RuntimeInstanceId);
            Assert.Equal(1, created.Revision);
            Assert.Equal(GardenVersion, created.Version);
            Assert.Null(created.CompletedDate);
            Assert.Equal(new[] { fileId }, created.MissingFiles);
            Assert.Equal(RecordHistoryItem.ActionEnum.Created, Assert.Single(created.History).Action);

            // Uploading the five bytes clears the missing list, and the commit then names the
            // current revision taken from that transfer state.
            await transfer.SendDataRecordFileAsync(GardenToken, GardenVersion, created.RecordId, fileId, new MemoryStream(fileBytes));
            var state = await transfer.GetDataRecordTransferStateAsync(GardenToken, GardenVersion, created.RecordId);
            Assert.Empty(state.MissingFiles);

            var committed = await transfer.CommitDataRecordAsync(GardenToken, GardenVersion, created.RecordId,
                                                                 new DataRecordCommitRequest(state.Revision));
            // Committing completes the record and raises its revision again.
            Assert.NotNull(committed.CompletedDate);
            Assert.True(committed.Revision > state.Revision);
            Assert.Contains(committed.History, h => h.Action == RecordHistoryItem.ActionEnum.Completed);

            // Downloading the file returns the uploaded bytes unchanged.
            using (var stored = await transfer.GetDataRecordFileAsync(GardenToken, GardenVersion, created.RecordId, fileId))
            using (var copy = new MemoryStream())
            {
                await stored.CopyToAsync(copy);
                Assert.Equal(fileBytes, copy.ToArray());
            }

            using var pdf = await transfer.GetPdfReportAsync(GardenToken, GardenVersion, created.RecordId);
            // The title "Plot A-1" gives Plot_A_1.pdf: both the space and the hyphen become
            // underscores.
            Assert.Equal("Plot_A_1.pdf", pdf.FileName);
            using var pdfBytes = new MemoryStream();
            await pdf.Stream.CopyToAsync(pdfBytes);
            // Latin-1 maps each byte to one character, so the PDF header, a text line and the
            // trailer can be checked as strings.
            var text = Encoding.Latin1.GetString(pdfBytes.ToArray());
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("(Plot: A-1)", text);
            Assert.EndsWith("%%EOF\n", text);

            var listed = await transfer.GetDataRecordsForTokenIdAsync(GardenToken);
            Assert.DoesNotContain(listed, r => r.RecordId == created.RecordId); // the list holds open records only
            Assert.Empty(log.Errors); // no response the client failed to parse
        }

        [Fact]
        public async Task StaleRevisionOrOtherDeviceIsRefusedWithDataRecordOperationForbidden()
        {
            var (transfer, runtime, _) = NewClient();
            await ConnectAsync(transfer, runtime);
            var created = await transfer.CreateRecordAsync(NewRecord("B-7", Guid.NewGuid()), GardenToken, GardenVersion);

            // Setting the revision one below the server's, 0 against 1, makes the update fail as
            // WrongRevision.
            var stale = NewRecord("B-7", Guid.NewGuid());
            stale.Revision = created.Revision - 1;
            var error = await Assert.ThrowsAsync<DataRecordOperationForbiddenException>(
                () => transfer.UpdateRecordAsync(stale, GardenToken, GardenVersion, created.RecordId));
            Assert.Equal(DataRecordOperationForbiddenException.StateEnum.WrongRevision, error.State);

            var current = NewRecord("B-8", Guid.NewGuid());
            current.Revision = created.Revision;
            // With the current revision the update succeeds and the revision rises by exactly one.
            var updated = await transfer.UpdateRecordAsync(current, GardenToken, GardenVersion, created.RecordId);
            Assert.Equal(created.Revision + 1, updated.Revision);

            // A second device links the same account and registers the same form. Even with the
            // up-to-date revision, its update of the first device's record is refused as
            // WrongRuntime.
            var (other, otherRuntime, _) = NewClient();
            await ConnectAsync(other, otherRuntime);
            current.Revision = updated.Revision;
            var wrongDevice = await Assert.ThrowsAsync<DataRecordOperationForbiddenException>(
                () => other.UpdateRecordAsync(current, GardenToken, GardenVersion, created.RecordId));
            Assert.Equal(DataRecordOperationForbiddenException.StateEnum.WrongRuntime, wrongDevice.State);

            // An id the backend never issued gives ServerDataRecordNotFoundException. This call
            // goes through the first client while CrossSettings.Current already holds the second
            // client's settings.
            await Assert.ThrowsAsync<ServerDataRecordNotFoundException>(
                () => transfer.GetDataRecordTransferStateAsync(GardenToken, GardenVersion, Guid.NewGuid()));
        }
    }
}
