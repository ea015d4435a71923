using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.Contract.Impl;
using GardeLor.Backend.Stub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Sending a record, the pending/failed/successful lists, the PDF report and the report-mail summary,
    /// run in the console host against the backend stand-in.
    /// </summary>
    public class SendJobTests
    {
        private const string DemoToken = "6f1c2d3e000040008000000000000002";
        private const string GardenToken = "6f1c2d3e000040008000000000000001";

        // A picture for the camera stand-in: the seed's plot map.
        private static readonly string Photo = Path.Combine(RepoRoot(new DirectoryInfo(AppContext.BaseDirectory)), "stubs", "Backend", "data", "assets", "plot-map.png");

        /// <summary>
        /// Walks up from the test binary folder until it finds a folder holding "stubs", and takes
        /// that as the repository root.
        /// </summary>
        private static string RepoRoot(DirectoryInfo d) => Directory.Exists(Path.Combine(d.FullName, "stubs")) ? d.FullName : RepoRoot(d.Parent!);

        // A store link on the backend the app talks to; the first start may greet with the system message (a confirm):
        // "n" answers it, else it is an unknown command.
        private static string[] Install(string token, string secId) => new[]
        {
            "n", "wait 3", $"link {new Uri(new Uri(Environment.GetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable)!), "/")}Install/{token}/{secId}", "wait",
        };

        /// <summary>
        /// Opens the first smap, goes to its first regular page and starts a new draft.
        /// </summary>
        private static readonly string[] OpenDemoDraft =
            { "wait 3", "run HandleSmapClick #1", "wait 1", "step SmapPages", "step RegularPages 1", "run OpenNewDraft", "wait 1" };

        // The plant (required select), the watering time (required date) and a photo from the camera stand-in.
        private static string[] FillDemo => new[]
        {
            "step Bricks 6", "set Value \"Basil\"", "run UserEditingEnded", "back",
            "step Bricks 8", "set Value \"2024-06-01 10:00\"", "run UserEditingEnded", "back",
            "step Bricks 14", "run TakePicture", Photo, "back",
        };

        /// <summary>
        /// Chooses to complete the record in the transmission chooser and waits for the send.
        /// </summary>
        private static readonly string[] Complete =
            { "run OpenRecordTransmissionChooser", "step CompleteRecordChoice", "run Command", "wait" };

        /// <summary>
        /// Joins the script parts in order into one command list.
        /// </summary>
        private static string[] Script(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// Single throws unless exactly one backend record's title starts with the given prefix.
        /// </summary>
        private static RecordState ServerRecord(HostSession s, string title = "Care log") =>
            s.Store.Records.Values.Single(r => r.Title.StartsWith(title));

        [Fact]
        public async Task Completed_record_is_sent_with_its_file_and_an_invalid_one_cannot_be()
        {
            await using var session = await HostSession.StartAsync();
            session.Run(Install(DemoToken, "demo-plantcare"));

            // The first Complete runs on an empty draft, so it is refused; "back" and "close"
            // leave the chooser before the bricks are filled and Complete runs again.
            var transcript = session.Run(Script(OpenDemoDraft, Complete, new[] { "back", "close" }, FillDemo, Complete));

            // Before the required bricks were filled, the complete choice could not run.
            Assert.Contains("Command \"Complete\" [cannot run]", transcript);
            Assert.Contains("NotificationType=DeliverySuccessful, Count=1", transcript);
            var record = ServerRecord(session);
            Assert.NotNull(record.CompletedDate);
            // The single file on the server must hold exactly the photo's bytes.
            Assert.Equal(File.ReadAllBytes(Photo), Assert.Single(record.Files.Values));
            Assert.Contains("Basil", record.Raw.ToString());
        }

        [Fact]
        public async Task Failed_sends_are_pending_or_failed_then_sent_retried_reopened_and_cleared()
        {
            await using var session = await HostSession.StartAsync();
            // Started after the session, so the proxy keeps the session's backend address and then
            // points the app, and the install link below, at itself.
            await using var proxy = await RefusingProxy.StartAsync(session);
            session.Run(Install(DemoToken, "demo-plantcare"));

            // Backend unreachable: the record waits; sending now keeps it waiting.
            var offline = proxy.Offline(() => session.Run(Script(OpenDemoDraft, FillDemo, Complete,
                new[] { "run ShowMoreRecordNotification", "run SendData", "wait" })));
            Assert.Contains("NotificationType=PendingData, Count=1", offline);
            Assert.Matches("SmapPendingRecordsViewModel ==\\s+Records: 1 item", offline);
            // Nothing reached the server while offline.
            Assert.DoesNotContain(session.Store.Records.Values, r => r.Title.StartsWith("Care log"));

            // Back online, but the server refuses the commit once: the record fails, then its retry is sent.
            proxy.RefuseCommits = 1;
            // The "n" answers the confirm the record entry shows, before the failed record is
            // restarted and the successful list cleared.
            var failed = session.Run("wait 3", "run HandleSmapClick #1", "wait", "run ShowMoreFailedNotification",
                "run InteractWithRecordEntry #1", "n", "step Records 1", "run RestartTransmission", "wait", "close", "wait 1",
                "run ShowMoreRecordNotification", "run ClearSuccessfulRecords", "wait 1");
            Assert.Contains("[alert]", failed);
            Assert.Matches("SmapFailedRecordsViewModel ==\\s+Records: 1 item", failed);
            Assert.Contains("[confirm]", failed);
            Assert.NotNull(ServerRecord(session).CompletedDate);
            // Clearing empties the list and deletes the local copies of the sent records.
            Assert.Matches("SmapSuccessfulRecordsViewModel ==\\s+Records: 0 item", failed.Substring(failed.LastIndexOf("run ClearSuccessfulRecords")));
            // No stored record.json may still hold the sent record.
            Assert.DoesNotContain(Directory.GetFiles(session.DataFolder, "record.json", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("Care log"));

            // A second refused record is reopened for editing: it is a draft again.
            proxy.RefuseCommits = 1;
            // The draft list is shown after ReopenForEdit, and it holds the reopened record.
            var reopened = session.Run(Script(OpenDemoDraft, FillDemo, Complete, new[]
                { "wait", "run ShowMoreFailedNotification", "step Records 1", "run ReopenForEdit", "wait 1" }));
            Assert.Contains("[shown SmapDraftsViewModel]", reopened);
            Assert.Matches("SmapDraftsViewModel ==\\s+Records: 1 item", reopened);
        }

        /// <summary>
        /// A record whose commit was refused is on the server but not completed; its retry refreshes it from the
        /// server first: unchanged it is only committed, changed it is updated, completed elsewhere or gone from the
        /// server (10320) its upload is cancelled, and a gone one is marked removed (a draft again).
        /// </summary>
        [Theory]
        [InlineData("unchanged")]
        [InlineData("changed")]
        [InlineData("completed elsewhere")]
        [InlineData("removed")]
        public async Task Retried_record_on_the_server_is_updated_only_when_changed_and_cancelled_when_gone_or_completed(string kind)
        {
            await using var session = await HostSession.StartAsync();
            await using var proxy = await RefusingProxy.StartAsync(session);
            session.Run(Install(DemoToken, "demo-plantcare"));
            // The first commit is refused, so the record exists on the server but stays
            // incomplete.
            proxy.RefuseCommits = 1;
            session.Run(Script(OpenDemoDraft, FillDemo, Complete));
            var record = ServerRecord(session);
            Assert.Null(record.CompletedDate);
            // The backend store is changed directly to set up the case before the retry.
            if (kind == "completed elsewhere") record.CompletedDate = session.Store.Now;
            if (kind == "removed") session.Store.Records.Remove(record.RecordId);

            // The changed case reopens the record, sets the plant to Tomato and completes again;
            // the other cases only restart the transmission and look at the failed list
            // afterwards.
            var retry = kind == "changed"
                ? Script(new[] { "wait 3", "run HandleSmapClick #1", "wait", "run ShowMoreFailedNotification", "step Records 1", "run ReopenForEdit", "wait 1",
                    "run InteractWithRecordEntry #1", "wait 1", "step Bricks 6", "set Value \"Tomato\"", "run UserEditingEnded", "back" }, Complete)
                : new[] { "wait 3", "run HandleSmapClick #1", "wait", "run ShowMoreFailedNotification", "step Records 1", "run RestartTransmission", "wait",
                    "close", "wait 1", "run ShowMoreFailedNotification" };
            var transcript = session.Run(retry);

            switch (kind)
            {
                case "unchanged":
                    Assert.Equal(2, record.Revision); // created 1, committed 2: no update between
                    Assert.NotNull(record.CompletedDate);
                    break;
                case "changed":
                    Assert.Equal(3, record.Revision); // created 1, updated 2, committed 3
                    Assert.Contains("Tomato", record.Raw.ToString());
                    Assert.NotNull(record.CompletedDate);
                    break;
                case "completed elsewhere":
                    Assert.Equal(1, record.Revision);
                    // Only output after the restart is checked: the cancelled upload raises no
                    // alert.
                    Assert.DoesNotContain("[alert]", transcript.Substring(transcript.IndexOf("RestartTransmission", StringComparison.Ordinal)));
                    break;
                case "removed":
                    Assert.DoesNotContain(session.Store.Records.Values, r => r.Title.StartsWith("Care log"));
                    // The local copy of the gone record is kept and carries a RemovedFromServer
                    // value, so it shows as a draft again.
                    Assert.Contains(Directory.GetFiles(session.DataFolder, "record.json", SearchOption.AllDirectories).Select(File.ReadAllText),
                        json => json.Contains("Care log") && json.Contains("\"RemovedFromServer\":\"20"));
                    break;
            }
        }

        [Fact]
        public async Task Record_is_shown_as_pdf_after_it_is_uploaded()
        {
            // Uploading for the report also completes the record on the server (the uploader always commits).
            await using var session = await HostSession.StartAsync();
            // This smap has a report, and the script below asks for its preview without completing
            // the record.
            session.Run(Install(GardenToken, "gi-7Q2xK9mP"));

            var transcript = session.Run("wait 3", "run HandleSmapClick #1", "wait 1", "step SmapPages", "step RegularPages 1", "run OpenNewDraft",
                "wait 1", "step Bricks 6", "set Value \"B-12\"", "run UserEditingEnded", "back", "run ShowPreviewReport", "wait");

            // 29 is the length of the "[file shown] application/pdf " prefix, so the rest of the
            // line is the file path; Trim drops a trailing carriage return.
            var shown = transcript.Split('\n').Single(l => l.StartsWith("[file shown] application/pdf ")).Substring(29).Trim();
            Assert.Contains("(Plot: B-12)", File.ReadAllText(shown));
            // The JSONPath finds the value of the field whose BrickId is 'plot' anywhere in the
            // server record.
            Assert.Equal("B-12", ServerRecord(session, "Inspection").Raw.SelectToken("$..[?(@.BrickId == 'plot')].Value")?.ToString());
        }

        [Fact]
        public async Task Sent_record_is_shown_as_pdf_from_the_report_of_the_backend()
        {
            await using var session = await HostSession.StartAsync();
            session.Run(Install(GardenToken, "gi-7Q2xK9mP"));

            // The required bricks: plot, inspection date, condition, plants counted, main plant and signature.
            var transcript = session.Run(Script(new[] { "wait 3", "run HandleSmapClick #1", "wait 1", "step SmapPages", "step RegularPages 1",
                "run OpenNewDraft", "wait 1", "step Bricks 6", "set Value \"B-12\"", "run UserEditingEnded", "back",
                "step Bricks 10", "set Date 2024-06-01", "back", "step Bricks 16", "step Entries 2", "set IsSelected true", "back", "back",
                "step Bricks 42", "set DisplayValue 12", "back", "step Bricks 56", "run Search", "set SearchString basil",
                "run NavigateToDetail SearchResults#1", "run Accept", "step Bricks 65", "run TakeSignature", "draw " + Photo }, Complete,
                new[] { "wait 1", "menu", "run OpenSuccessfulRecords", "step Records 1", "run ShowAsPdf", "wait" }));

            Assert.NotNull(ServerRecord(session, "Inspection").CompletedDate);
            var shown = transcript.Split('\n').Single(l => l.StartsWith("[file shown] application/pdf ")).Substring(29).Trim();
            Assert.Contains("(Plot: B-12)", File.ReadAllText(shown));
        }

        [Fact]
        public async Task Sending_shows_the_summary_of_the_report_mail()
        {
            await using var session = await HostSession.StartAsync();
            session.Run(Install(GardenToken, "gi-7Q2xK9mP"));

            // The chooser's report summary is opened and its first email is stepped into, without
            // sending.
            var transcript = session.Run("wait 3", "run HandleSmapClick #1", "wait 1", "step SmapPages", "step RegularPages 1", "run OpenNewDraft",
                "wait 1", "step Bricks 6", "set Value \"B-12\"", "run UserEditingEnded", "back",
                "step Bricks 22", "set Value \"ben@example.com\"", "run UserEditingEnded", "back",
                "run OpenRecordTransmissionChooser", "step SendReportSummary", "step Emails 1");

            Assert.Contains("SendReportSummaryViewModel {Title=\"Email to 1 recipients\", Count=1}", transcript);
            Assert.Contains("Recipients: \"ben@example.com\"", transcript);
            Assert.Contains("Subject: \"Inspection B-12\"", transcript);
            Assert.Contains("Body: \"The report is attached.\"", transcript);
        }

        /// <summary>
        /// Stands between the app and the backend stand-in: it forwards every call, answers none while offline, and
        /// refuses the next commits with 10324 (as the server does for a record it will not complete). While Down, it
        /// drops every call, as when the backend stops during a run.
        /// </summary>
        internal sealed class RefusingProxy : IAsyncDisposable
        {
            /// <summary>
            /// Serves the proxy's port; stopped and disposed in DisposeAsync.
            /// </summary>
            private readonly WebApplication app;
            /// <summary>
            /// Sends the forwarded calls to the session's backend address.
            /// </summary>
            private readonly HttpClient client;
            /// <summary>
            /// The backend address from before StartAsync, put back on dispose.
            /// </summary>
            private readonly string backendUrl;
            /// <summary>
            /// Set by the test thread and decremented by request threads, hence the Volatile and
            /// Interlocked access.
            /// </summary>
            private int refuseCommits;

            private RefusingProxy(WebApplication app, HttpClient client, string backendUrl)
            {
                this.app = app;
                this.client = client;
                this.backendUrl = backendUrl;
            }

            /// <summary>
            /// Write-only: a test sets how many of the next commits are refused.
            /// </summary>
            public int RefuseCommits { set => Volatile.Write(ref refuseCommits, value); }

            /// <summary>
            /// Volatile, because the test thread flips it while request threads read it.
            /// </summary>
            public volatile bool Down;

            public static async Task<RefusingProxy> StartAsync(HostSession session)
            {
                var app = WebApplication.Create();
                // Port 0 lets the system pick a free port; the real address is read after the
                // start.
                app.Urls.Add("http://127.0.0.1:0");
                var proxy = new RefusingProxy(app, new HttpClient { BaseAddress = session.BaseAddress },
                    Environment.GetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable));
                // ForwardAsync becomes the terminal handler for every request.
                app.Run(proxy.ForwardAsync);
                await app.StartAsync();
                var address = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
                // From here on, calls that read the backend address reach the proxy.
                Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, BackendHost.ApiEndpoint(address));
                return proxy;
            }

            /// <summary>Runs the app against a backend that does not answer (every call dropped).</summary>
            public string Offline(Func<string> run)
            {
                Down = true;
                // Down is cleared even when the script throws.
                try { return run(); }
                finally { Down = false; }
            }

            private async Task ForwardAsync(HttpContext context)
            {
                if (Down)
                {
                    // Aborting drops the connection, so the app sees a network failure rather than
                    // an HTTP error.
                    context.Abort();
                    return;
                }
                var path = context.Request.Path.Value!.TrimStart('/');
                // The counter may go negative: with RefuseCommits = 1, the first commit decrements
                // it to 0 and is refused, the next to -1 and is forwarded.
                if (context.Request.Method == "POST" && path.EndsWith("/Commit", StringComparison.Ordinal) && Interlocked.Decrement(ref refuseCommits) >= 0)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("{\"Code\":10324,\"Text\":\"The record cannot be completed now.\",\"Data\":\"Readonly\"}");
                    return;
                }
                // The path has its leading slash removed so that it resolves under the client's
                // base address, not from the host root.
                var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), path + context.Request.QueryString);
                // A body is forwarded only when there is one, either with a length or chunked.
                if (context.Request.ContentLength > 0 || context.Request.Headers.ContainsKey("Transfer-Encoding"))
                {
                    request.Content = new StreamContent(context.Request.Body);
                    if (context.Request.ContentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                }
                // Only these three request headers are copied to the backend.
                foreach (var header in new[] { "InstanceId", "SecurityKey", "Accept" })
                    if (context.Request.Headers.TryGetValue(header, out var value)) request.Headers.TryAddWithoutValidation(header, value.ToString());
                using var response = await client.SendAsync(request);
                context.Response.StatusCode = (int)response.StatusCode;
                // Only content headers are copied back, not the other response headers.
                foreach (var header in response.Content.Headers)
                    context.Response.Headers[header.Key] = string.Join(",", header.Value);
                // Content-Length is dropped so the copied body is written without a preset length.
                context.Response.Headers.Remove("Content-Length");
                await response.Content.CopyToAsync(context.Response.Body);
            }

            public async ValueTask DisposeAsync()
            {
                // Restored before stopping, so later sessions talk to the backend directly.
                Environment.SetEnvironmentVariable(AppConfiguration.BackendUrlEnvironmentVariable, backendUrl);
                await app.StopAsync();
                await app.DisposeAsync();
                client.Dispose();
            }
        }
    }
}
