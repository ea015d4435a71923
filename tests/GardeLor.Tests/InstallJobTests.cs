/*
 * Drives the console host with scripted input lines against the backend stub, then checks the
 * transcript, files in the data folder and the server's Store. Each test starts a HostSession,
 * adjusts the Store under its Sync lock through Server, and calls Run one or more times. Every Run
 * is a fresh start of the app over the same data folder, so a later run sees what an earlier run
 * installed. Action items in a script run only when the host asks for its next line, which lets a
 * test change server state between two commands. Tail narrows a check to the last matching block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.Localization;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Through the console host against the backend stand-in: the installed smaps, installing (account, demo,
    /// QR code, link), opening a smap, and updating, reinstalling and losing one. A script item that is an Action runs
    /// when the host asks for the next line, for what happens on the server meanwhile.
    /// </summary>
    public class InstallJobTests
    {
        /// <summary>
        /// Token of the smap installed from a store link. Guid.Parse accepts this 32-hex-digit
        /// form, and Definition uses it as a folder name under App.
        /// </summary>
        private const string Garden = "6f1c2d3e000040008000000000000001";
        /// <summary>
        /// Token of the demo smap, whose valid security id in these tests is "demo-plantcare".
        /// </summary>
        private const string Demo = "6f1c2d3e000040008000000000000002";

        [Fact]
        public async Task Home_lists_the_tiles_and_shows_release_announcements_and_system_messages_fetched_by_refresh()
        {
            await using var session = await HostSession.StartAsync();
            // Takes the system messages out of the store and keeps them, so the first run sees
            // none and the refresh in the second run can put them back.
            var messages = Server(session, s => { var all = s.SystemMessages.ToList(); s.SystemMessages.Clear(); return all; });
            // The first run only installs the garden smap, so the later runs have a tile on the
            // home screen.
            Run(session, "wait", StoreLink(session, Garden, "gi-7Q2xK9mP"), "wait");
            // As after an app update from a version that had not shown the announcement yet.
            File.Delete(Path.Combine(session.DataFolder, "releaseAnnouncements.json"));

            // The Action restores the messages after the first "wait", so they reach the app
            // through the UpdateCommand refresh and not at startup.
            var refreshed = Run(session, "wait", (Action)(() => Server(session, s => { s.SystemMessages.AddRange(messages); return 0; })),
                "run UpdateCommand", "wait");
            // "y" answers the welcome confirmation, which the refreshed messages raise on this new
            // start.
            var reopened = Run(session, "y", "wait", "show");

            // The refresh shows the announcement right away, but the welcome message is shown only
            // on the next start, as the following asserts check.
            Assert.Contains("[alert] " + AppResources.ReleaseAnnouncement_CurrentToDraft_Title + ":", refreshed);
            Assert.DoesNotContain("[confirm] Welcome", refreshed);
            Assert.Contains("[confirm] Welcome: You are connected to the GardeLor backend stand-in.", reopened);
            Assert.DoesNotContain("[alert] " + AppResources.ReleaseAnnouncement_CurrentToDraft_Title, reopened);
            // Tail keeps only the last SmapInfos block, which is the home screen printed by
            // "show".
            Assert.Contains("#1 SmapInfoViewModel {AppName=\"Garden Inspection\"", Tail(reopened, "SmapInfos:"));
        }

        [Fact]
        public async Task Account_smaps_and_demo_smaps_are_listed_detailed_and_installed_through_the_queue()
        {
            await using var session = await HostSession.StartAsync();
            // With no system messages there is no welcome confirmation, which would otherwise
            // consume the first script line as its answer.
            Server(session, s => { s.SystemMessages.Clear(); return 0; });

            // Registers an account by its mail address and lists the account smaps. It opens the
            // details of the first one, installs all of them, then installs the first demo smap
            // from a second visit to the installation page.
            var transcript = Run(session, "wait",
                "run NavigateToAccountManagement", "run RegisterUserCommand", "anna@example.com", "close", "run UpdateCommand", "wait",
                "run NavigateToInstallation", "wait", "step UserSmapsList", "step InstallableSmaps 1", "run OpenSmapDetailsCommand", "close",
                "step UserSmapsList", "run InstallAllSmapsCommand", "wait",
                "run NavigateToInstallation", "wait", "step DemoSmapsList", "step InstallableSmaps 1", "run InstallCommand", "wait", "show");

            Assert.Contains("#1 InstallableSmapViewModel {Name=\"Garden Inspection\", Description=\"Inspect a garden plot, its damage and harvest.\", Author=\"GardeLor Stand-in\", UserMail=\"anna@example.com\"}", transcript);
            Assert.Contains("[shown AvailableSmapDetailViewModel]", transcript);
            Assert.Contains("SecurityId: \"demo-plantcare\"", transcript);
            var tiles = Tail(transcript, "SmapInfos:");
            Assert.Contains("#1 SmapInfoViewModel {AppName=\"Garden Inspection\"", tiles);
            Assert.Contains("#2 SmapInfoViewModel {AppName=\"Plant Care Demo\"", tiles);
            Assert.True(File.Exists(Definition(session, Garden, "1.1")));
            Assert.True(File.Exists(Definition(session, Demo, "2.0")));
            // Single() requires exactly one runtime on the server, and it holds one token per
            // installed smap.
            Assert.Equal(2, Server(session, s => s.Runtimes.Values.Single().Tokens.Count));
        }

        [Fact]
        public async Task Demo_install_that_failed_offline_is_retried_once_with_its_security_id_and_ends_installed()
        {
            await using var session = await HostSession.StartAsync();
            Server(session, s => { s.SystemMessages.Clear(); return 0; });
            // The proxy from SendJobTests sits between the app and the backend, and its Down flag
            // cuts the connection.
            await using var proxy = await SendJobTests.RefusingProxy.StartAsync(session);

            // The proxy goes down just before InstallCommand, so the install fails for lack of a
            // connection. After it is back, clicking the tile raises the retry confirmation, and
            // "y" answers it.
            var transcript = Run(session, "wait", "run NavigateToInstallation", "wait", "step DemoSmapsList", "step InstallableSmaps 1",
                (Action)(() => proxy.Down = true), "run InstallCommand", "wait",
                (Action)(() => proxy.Down = false), "run HandleSmapClickCommand #1", "y", "wait 3", "show");

            Assert.Contains("[confirm] " + AppResources.Dialog_ConnectionErrorWhileInstalling_Title, transcript);
            // No alert at all means the retry reported neither a bad security id nor any other
            // error.
            Assert.DoesNotContain("[alert]", transcript);
            Assert.True(File.Exists(Definition(session, Demo, "2.0")));
            Assert.Contains(Guid.Parse(Demo), Server(session, s => s.Runtimes.Values.Single().Tokens));
        }

        [Fact]
        public async Task Scanned_store_page_and_app_link_install_with_a_valid_security_id_and_refuse_a_wrong_one()
        {
            await using var session = await HostSession.StartAsync();
            Server(session, s => { s.SystemMessages.Clear(); return 0; });

            // The first scanned URL points at another host and is refused by the scanner. The next
            // line is a store link with a wrong security id; Substring strips the "link " prefix
            // so the link is used as a scanned code. A StoreDevice URL then installs the garden
            // smap, and two app links try the demo with a wrong and then a right security id.
            var transcript = Run(session, "wait",
                "run NavigateToInstallation", "run ScanQRCommand", "https://x.forms-portal.example/Install/" + Garden + "/gi-7Q2xK9mP",
                StoreLink(session, Garden, "wrong").Substring("link ".Length), "wait",
                "run NavigateToInstallation", "run ScanQRCommand", session.BaseAddress + "Portal/StoreDevice/" + Garden + "/gi-7Q2xK9mP", "wait",
                "link gardelor://gardelor.com/install?token=" + Demo + "&secid=wrong", "wait",
                "link gardelor://gardelor.com/install?token=" + Demo + "&secid=demo-plantcare", "wait", "show");

            Assert.Contains("[scan: code not accepted (not a GardeLor code), scan again]", transcript);
            Assert.Contains("[alert] Invalid QR code: The security code in this QR code is not valid.", transcript);
            Assert.Contains("[alert] Invalid link: The security code in this link is not valid.", transcript);
            Assert.Contains("#2 SmapInfoViewModel {AppName=\"Plant Care Demo\"", Tail(transcript, "SmapInfos:"));
            Assert.True(File.Exists(Definition(session, Garden, "1.1")));
            Assert.True(File.Exists(Definition(session, Demo, "2.0")));
        }

        [Fact]
        public async Task Opened_smap_shows_its_start_page_pages_menu_and_details()
        {
            await using var session = await HostSession.StartAsync();
            Server(session, s => { s.SystemMessages.Clear(); return 0; });
            Run(session, "wait", StoreLink(session, Garden, "gi-7Q2xK9mP"), "wait");

            // Each "close" leaves an opened page, and "step SmapPages" goes back into the pages
            // list before stepping into the next page. The menu is opened again before each of its
            // commands, because running one closes it.
            var transcript = Run(session, "wait", "run HandleSmapClickCommand #1", "step SmapPages", "show",
                "step Imprint", "run OpenCommand", "close", "step SmapPages", "step Privacy", "run OpenCommand", "close",
                "step SmapPages", "step RegularPages 2", "run OpenCommand", "close",
                "menu", "run OpenDraftsCommand", "menu", "run OpenTasksCommand", "menu", "run OpenPendingRecordsCommand",
                "menu", "run OpenSuccessfulRecordsCommand", "menu", "run OpenFailedRecordsCommand", "menu", "run OpenSmapDetailsCommand",
                "menu", "run OpenSmapStartCommand", "menu", "run LeaveSmapCommand");

            Assert.Contains("#1 SmapFormPageInfoViewModel {Title=\"Inspection\", Subtitle=\"Start a new record\"", transcript);
            Assert.Contains("#2 SmapContentPageInfoViewModel {Title=\"Help\"}", transcript);
            foreach (var page in new[] { "About", "Privacy", "Help" })
                Assert.Contains("SmapPage: PageModule {Label=\"" + page + "\"", transcript);
            foreach (var shown in new[] { "SmapDraftsViewModel", "SmapTasksViewModel", "SmapPendingRecordsViewModel", "SmapSuccessfulRecordsViewModel",
                                          "SmapFailedRecordsViewModel", "ExistingSmapDetailsViewModel" })
                Assert.Contains("[shown " + shown + "]\n[closed SmapMenuViewModel]", transcript.Replace("\r", ""));
            Assert.Contains("Title: \"Form details\"", transcript);
            // From the LeaveSmapCommand line on, the last "==" header must be the list of smaps,
            // so leaving ends on the home screen.
            Assert.EndsWith("== ListOfSmapsViewModel ==", Tail(transcript, "> run LeaveSmapCommand").Split('\n').Last(l => l.StartsWith("==")).Trim());
        }

        [Fact]
        public async Task Smap_is_updated_reinstalled_and_lost_with_its_licence_then_removed()
        {
            await using var session = await HostSession.StartAsync();
            // Removes the newest garden version from the server before installing and returns it
            // for later publishing. versions[^1] is the list's last entry.
            var published = Server(session, s =>
            {
                s.SystemMessages.Clear();
                var versions = s.Tokens[Guid.Parse(Garden)].Versions;
                var latest = versions[^1];
                versions.Remove(latest);
                return latest;
            });
            Run(session, "wait", StoreLink(session, Garden, "gi-7Q2xK9mP"), "wait");
            // With 1.1 withheld, the install takes version 1.0.
            Assert.True(File.Exists(Definition(session, Garden, "1.0")));

            // Publishing 1.1 again gives the next UpdateCommand an update to find.
            Server(session, s => { s.Tokens[Guid.Parse(Garden)].Versions.Add(published); return 0; });
            var updated = Run(session, "wait", "run UpdateCommand", "wait", "run HandleSmapClickCommand #1", "wait", "step Smap");
            Assert.Contains("UpdateNotification: InlineNotificationViewModel {Message=\"Update installed\"", updated);
            Assert.StartsWith("VersionString: \"1.1\"", Tail(updated, "VersionString:"));

            // With the installed definition file deleted, a plain start ("wait" only) must bring
            // it back.
            File.Delete(Definition(session, Garden, "1.1"));
            Run(session, "wait");
            Assert.True(File.Exists(Definition(session, Garden, "1.1")));

            // The Action drops the garden token from the runtime while the smap is open. By the
            // time SendDataCommand runs, the server therefore no longer knows the licence.
            var lost = Run(session, "wait", "run HandleSmapClickCommand #1",
                (Action)(() => Server(session, s => s.Runtimes.Values.Single().Tokens.Remove(Guid.Parse(Garden)))),
                "menu", "run OpenPendingRecordsCommand", "run SendDataCommand", "wait",
                "run HandleSmapClickCommand #1", "y", "wait", "show");
            Assert.Contains("[closed SmapStartViewModel]", lost);
            Assert.Contains("[alert] License revoked: The license for \"Garden Inspection\" was revoked.", lost);
            Assert.Contains("[confirm] Remove form: The license of this form could not be released.", lost);
            Assert.Contains("SmapInfos: 0 item(s)", Tail(lost, "SmapInfos:"));
            // The removal is recorded in the app index with a DeletedOn entry, not only by
            // removing the tile.
            Assert.Contains("\"DeletedOn\"", File.ReadAllText(Path.Combine(session.DataFolder, "App", "appIndex.json")));
        }

        /// <summary>
        /// Builds a "link" command for the stub's Install URL; tests that scan a code strip the
        /// prefix.
        /// </summary>
        private static string StoreLink(HostSession session, string token, string securityId)
            => "link " + session.BaseAddress + "Install/" + token + "/" + securityId;

        /// <summary>
        /// The definition of one installed version lives at
        /// App/&lt;token&gt;/&lt;version&gt;/smap.json under the data folder.
        /// </summary>
        private static string Definition(HostSession session, string token, string version)
            => Path.Combine(session.DataFolder, "App", token, version, "smap.json");

        private static T Server<T>(HostSession session, Func<GardeLor.Backend.Stub.Store, T> change)
        {
            var store = session.Store;
            // The lock serializes the change with any other code that locks the same Sync object,
            // such as the in-process backend.
            lock (store.Sync) return change(store);
        }

        /// <summary>The transcript from the last occurrence of the text to the next prompt.</summary>
        private static string Tail(string transcript, string from)
            => transcript.Substring(transcript.LastIndexOf(from, StringComparison.Ordinal)).Split("\n> ")[0];

        /// <summary>HostSession.Run with Action items in the script (run when the host asks for the next line).</summary>
        private static string Run(HostSession session, params object[] script)
        {
            var pending = new Queue<object>(script);
            string Next()
            {
                // Actions run as they come off the queue, so an Action placed before a command
                // runs just before that command reaches the host.
                while (pending.TryDequeue(out var item))
                    if (item is Action action) action();
                    else return (string)item;
                // Null once the script is used up, the same end-of-input signal
                // TextReader.ReadLine gives.
                return null;
            }
            // Keeps the real console streams so finally can restore them even when the host or the
            // assert throws.
            var (input, output, transcript) = (Console.In, Console.Out, new StringWriter());
            try
            {
                // Unlike a StringReader, LineReader produces each line only when it is asked for,
                // which is what makes the Actions run at the right time.
                Console.SetIn(new LineReader(Next));
                Console.SetOut(transcript);
                // A non-zero exit code fails the test with the whole transcript as the message.
                Assert.True(GardeLor.Host.Program.Run(new[] { "--data", session.DataFolder }) == 0, transcript.ToString());
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return transcript.ToString();
        }

        /// <summary>
        /// Only ReadLine is overridden. The base TextReader.Read returns -1, so the host has to
        /// read line by line.
        /// </summary>
        private sealed class LineReader : TextReader
        {
            private readonly Func<string> next;
            public LineReader(Func<string> next) => this.next = next;
            public override string ReadLine() => next();
        }
    }
}
