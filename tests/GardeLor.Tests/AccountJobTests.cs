/*
 * Drives the console host end to end. Each test starts a HostSession, calls Run one or more times
 * with a script of input lines, and then checks the returned transcript together with the
 * session's backend Store and data folder. Run swaps Console.In for a ScriptReader over the script
 * and Console.Out for a StringWriter, runs GardeLor.Host.Program.Run on the session's data folder,
 * and restores both consoles afterwards. A second Run on the same session starts the host again
 * over the data left by the first, so its script opens with the answer to the backend's system
 * message. Tail cuts one command's output out of a transcript.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Subscription;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.Contract;
using MvvmCross;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Through the console host against the backend stand-in: accounts, subscription, about and backup,
    /// preview mode. A script item that is an Action runs when the host asks for the next line (between commands),
    /// for what happens outside the app: the server's device limit, the store, the preview hub dropping.
    /// </summary>
    public class AccountJobTests
    {
        private static readonly Guid Anna = Guid.Parse("a0000000-0000-4000-8000-00000000a001");
        private static readonly Guid Ben = Guid.Parse("a0000000-0000-4000-8000-00000000a002");
        /// <summary>
        /// {0} takes the session's BaseAddress, and the segment after Install is the form's token
        /// id without hyphens.
        /// </summary>
        private const string GardenLink = "link {0}Install/6f1c2d3e000040008000000000000001/gi-7Q2xK9mP";
        /// <summary>
        /// The token segment is 6f1c2d3e-0000-4000-8000-000000000003 without hyphens, which the
        /// preview test checks again both as a Guid and as a folder name.
        /// </summary>
        private const string PreviewLink = "link {0}Install/6f1c2d3e000040008000000000000003/preview-3fK8wZ";

        [Fact]
        public async Task Account_is_registered_listed_and_deregistered_unless_its_smaps_are_installed()
        {
            await using var session = await HostSession.StartAsync();
            // On the first start, MaxDevicesPerUser is 0, so anna's first registration is refused
            // as too many devices. The limit is then raised to 5, she registers, then ben, and the
            // garden link installs the form that later blocks anna's deregistration. Each Action
            // runs only when the host reads its next line, so it lands after the previous command
            // has finished.
            var first = Run(session,
                "run NavigateToAccountManagement", "wait 3",
                (Action)(() => session.Store.MaxDevicesPerUser = 0), "run RegisterUser", "anna@example.com",
                (Action)(() => session.Store.MaxDevicesPerUser = 5), "run RegisterUser", "anna@example.com",
                "run RegisterUser", "ben@example.com", "close",
                string.Format(GardenLink, session.BaseAddress), "wait 5", "wait");
            Assert.Contains("[alert] Too many devices", first);
            Assert.Contains("[alert] Check your email: We sent an email to ben@example.com", first);

            // On a new start the backend's system message asks first ("n": don't show again).
            var second = Run(session, "n",
                "run NavigateToAccountManagement", "wait 3", "step Accounts 1", "run DeregisterAccount", "back",
                "step Accounts 2", "run DeregisterAccount", "y", "wait 3", "back", "show");
            // Accounts 1 is anna, whose deregistration is refused while Garden Inspection is
            // installed, so two accounts remain; Accounts 2 is ben, confirmed with "y". The count
            // of 2 may match anywhere in the transcript, but the count of 1 must appear in the
            // output of the final show.
            Assert.Contains("Accounts: 2 item(s)", second);
            // Carriage returns are dropped so that the "\n" before the form name matches whether
            // the host writes \r\n or \n.
            Assert.Contains("[alert] Account in use: The account anna@example.com is still used by these installed forms. Remove them first:\nGarden Inspection", second.Replace("\r", ""));
            Assert.Contains("[confirm] Unlink account: Do you really want to unlink the account ben@example.com", second);
            Assert.Contains("Accounts: 1 item(s)", Tail(second, "> show"));
            // The server agrees: the only runtime in the Store keeps anna alone as its user, so
            // ben's unlink reached the backend.
            Assert.Equal(new[] { Anna }, session.Store.Runtimes.Values.Single().Users);
        }

        [Fact]
        public async Task Buying_and_restoring_end_unpaid_with_the_store_stand_in()
        {
            await using var session = await HostSession.StartAsync();
            Run(session, "run NavigateToAccountManagement", "wait 3", "run RegisterUser", "anna@example.com",
                "run RegisterUser", "ben@example.com", "wait");
            var transcript = Run(session,
                "n", "run NavigateToManageSubscription", "wait 2", "run Restore", "run CheckPurchaseState", "wait 2",
                "set SelectedUser Accounts#2", "run BuySubscription", "wait 2", "close",
                // Only a test sets the store paid: a restore then finds anna's subscription and shows her summary.
                (Action)(() => ((GardeLor.Host.Device.InAppPurchaseManager)Mvx.IoCProvider.Resolve<IInAppPurchaseManager>())
                    .Purchase = new ApplePurchaseItem("1000000000000001", "cmVjZWlwdA==")),
                "run CheckPurchaseState", "wait 2");

            Assert.Contains("[alert] Payments not allowed", transcript);
            Assert.Contains("[alert] Nothing to restore", transcript);
            Assert.Contains("[alert] Purchase failed: Payments are not allowed on this device.", transcript);
            // Only the text after the buy command is searched, so the navigation line must come
            // after buying started.
            var afterBuy = transcript.Substring(transcript.IndexOf("> run BuySubscription", StringComparison.Ordinal));
            Assert.Contains("== ListOfSmapsViewModel > PurchaseOverviewViewModel > PurchasingViewModel ==", afterBuy);
            // The failed purchase left ben without a subscription on the backend, while the app's
            // settings.json in the data folder still names him.
            Assert.Null(session.Store.Users[Ben].Subscription);
            Assert.Contains("ben@example.com", File.ReadAllText(Path.Combine(session.DataFolder, "settings.json")));
            Assert.Contains("AccountEmail: \"anna@example.com\"", Tail(transcript, "[shown PurchaseSummeryViewModel]"));
        }

        [Fact]
        public async Task About_shows_the_runtime_and_links_and_backs_up_the_stored_data()
        {
            await using var session = await HostSession.StartAsync();
            // The first CreateBackup writes its zip into this folder. The Action then moves the
            // folder to backups.written and puts a plain file at its path, so the second
            // CreateBackup fails with the alert checked last.
            var backups = Path.Combine(session.DataFolder, "backups");
            var written = backups + ".written";
            // The second backup finds a file where its folder should be, so it cannot be written.
            var transcript = Run(session, "wait 3", "run NavigateToAbout", "run CreateBackup",
                (Action)(() => { Directory.Move(backups, written); File.WriteAllText(backups, "not a folder"); }),
                "run CreateBackup", "wait 1");

            // Single requires that the host registered exactly one runtime with the backend, and
            // About must show that id in D format.
            var runtimeId = session.Store.Runtimes.Keys.Single();
            Assert.Contains($"RuntimeId: \"{runtimeId:D}\"", transcript);
            Assert.Contains("RuntimeVersion: \"1.0.0.0\"", transcript);
            Assert.Contains("PrivacyUri: https://www.forms-portal.example/privacy", transcript);
            Assert.Contains("TermsOfUseUri: https://www.forms-portal.example/terms", transcript);
            // Single requires exactly one "[shared file] " line, so only the first backup may be
            // shared. Substring(14) skips that 14-character prefix.
            var zipPath = transcript.Split('\n').Single(l => l.StartsWith("[shared file] ")).Substring(14).Trim();
            // The zip moved along with its folder, so its reported path is rewritten to the new
            // folder before opening.
            using (var zip = ZipFile.OpenRead(zipPath.Replace(backups, written)))
            {
                Assert.Contains("runtime.json", zip.Entries.Select(e => e.FullName));
                using var reader = new StreamReader(zip.GetEntry("runtime.json")!.Open());
                Assert.Contains(runtimeId.ToString(), reader.ReadToEnd());
            }
            Assert.Contains("[alert] Backup failed: The backup could not be created.", transcript);
        }

        [Fact]
        public async Task Preview_smap_opens_from_a_store_link_keeps_its_records_local_and_reconnects()
        {
            await using var session = await HostSession.StartAsync();
            // After the preview link and HandleSmapClick #1, the Action disconnects the host's
            // SignalR client from outside, show prints the dropped state, and Reconnect restores
            // it. A draft is then opened, a value is typed into brick 4, editing is ended, and the
            // test goes back.
            var transcript = Run(session,
                string.Format(PreviewLink, session.BaseAddress), "wait 3", "wait", "run HandleSmapClick #1", "wait 2",
                "step PreviewModeViewModel",
                (Action)(() => Mvx.IoCProvider.Resolve<ISignalRClient>().DisconnectAsync().Wait()), "show",
                "run Reconnect", "run OpenPreviewModeDetail", "close", "step SmapPages", "step RegularPages 1",
                "run OpenNewDraft", "wait 2", "step Bricks 4", "set Value \"Rose garden\"", "run UserEditingEnded", "back",
                "show", "close", "wait 3");

            Assert.Contains("PreviewModeViewModel: SmapStartPreviewModeViewModel {PreviewModeConnectionHint=\"Preview mode is connected.\"", transcript);
            // Tail takes the first match, which is the show right after the disconnect; the later
            // show is reached through "> back" instead.
            var dropped = Tail(transcript, "> show");
            Assert.Contains("PreviewModeConnectionHint: \"Preview mode is not connected.\"", dropped);
            Assert.Contains("IsConnected: true", Tail(transcript, "> run Reconnect"));
            Assert.Contains("[shown PreviewModeDetailViewModel]", transcript);
            // In preview mode the draft cannot be finished: its Finish command is listed but
            // marked as not runnable.
            Assert.Contains("OpenRecordTransmissionChooserCommand \"Finish\" [cannot run]", Tail(transcript, "> back"));
            // Nothing reached the server and no record was stored for the preview token.
            Assert.DoesNotContain(session.Store.Records.Values, r => r.TokenId == Guid.Parse("6f1c2d3e-0000-4000-8000-000000000003"));
            // The local Data folder for the preview token, named by its id without hyphens under
            // TestApp, is never created.
            Assert.False(Directory.Exists(Path.Combine(session.DataFolder, "TestApp", "6f1c2d3e000040008000000000000003", "Data")));
        }

        /// <summary>
        /// Returns one command's output: from the first occurrence of from up to the next prompt.
        /// For "a\n&gt; show\nAccounts: 1 item(s)\n&gt; close", Tail(t, "&gt; show") gives "&gt;
        /// show\nAccounts: 1 item(s)". A marker that does not occur makes IndexOf return -1 and
        /// Substring throw.
        /// </summary>
        private static string Tail(string transcript, string from)
            => transcript.Substring(transcript.IndexOf(from, StringComparison.Ordinal)).TrimEnd().Split("\n> ")[0];

        /// <summary>HostSession.Run with Action items in the script.</summary>
        private static string Run(HostSession session, params object[] script)
        {
            // The real consoles are kept so the finally block can restore them even when the host
            // or the exit-code assertion throws.
            var input = Console.In;
            var output = Console.Out;
            var transcript = new StringWriter();
            try
            {
                Console.SetIn(new ScriptReader(script));
                Console.SetOut(transcript);
                var code = GardeLor.Host.Program.Run(new[] { "--data", session.DataFolder });
                // A nonzero exit code fails the test with the whole transcript as the message.
                Assert.True(code == 0, transcript.ToString());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return transcript.ToString();
        }

        /// <summary>
        /// Feeds the script to the host one line per ReadLine call.
        /// </summary>
        private sealed class ScriptReader : TextReader
        {
            private readonly Queue<object> items;

            public ScriptReader(IEnumerable<object> items) => this.items = new Queue<object>(items);

            /// <summary>
            /// Dequeues until it finds a string, running every Action on the way, so several
            /// Actions in a row all run before the next line. An empty queue gives null, the usual
            /// end-of-input value for ReadLine. An item that is neither a string nor an Action
            /// throws InvalidCastException.
            /// </summary>
            public override string? ReadLine()
            {
                while (items.Count > 0)
                {
                    var item = items.Dequeue();
                    if (item is Action action) action();
                    else return (string)item;
                }
                return null;
            }
        }
    }
}
