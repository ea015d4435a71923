/*
 * End-to-end tests that drive the console host with scripted input lines against the stub backend
 * that HostSession starts, then check three things: the printed transcript, the server-side task
 * in session.Store, and the task's record.json in the data folder. Each test first links anna's
 * account and installs the form through StartWithAnnaAsync. Every script then starts from the task
 * page, because Script puts OpenTasks in front of it. RunWithCue swaps Console input and output
 * itself so that an action can run partway through a script. Server state is always changed under
 * session.Store.Sync, either between runs or from a cue.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.Backend.Stub;
using Plugin.Connectivity;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// The tasks of Garden Inspection as a user works them in the console host: the seeded task
    /// "Check plot B-12" is assigned to anna@example.com and held by no device.
    /// </summary>
    public class TaskJobTests
    {
        /// <summary>
        /// Keys the token in session.Store.Tokens and goes into the install link. The local folder
        /// name is this id in "N" format.
        /// </summary>
        private static readonly Guid Garden = Guid.Parse("6f1c2d3e-0000-4000-8000-000000000001");
        /// <summary>
        /// Keys the server record in session.Store.Records and names the local DataRecords folder,
        /// in default format.
        /// </summary>
        private static readonly Guid TaskId = Guid.Parse("7ec00000-0000-4000-8000-000000000001");

        // Each start greets with the system message first (answered y), then the user opens the form's tasks.
        private static readonly string[] OpenTasks = { "wait 3", "y", "run HandleSmapClick #1", "run ShowTaskPage", "wait 3" };

        /// <summary>Links anna's account (AccountManagementViewModel) and installs Garden Inspection from its link.</summary>
        private static async Task<HostSession> StartWithAnnaAsync()
        {
            // The callers dispose the session with await using.
            var session = await HostSession.StartAsync();
            // The install link is built from session.BaseAddress, so it points at this session's
            // stub backend.
            session.Run("run NavigateToAccountManagement", "wait 3", "run RegisterUser", "anna@example.com", "wait 3", "close",
                "link " + new Uri(session.BaseAddress, "/Install/" + Garden + "/gi-7Q2xK9mP"), "wait 10");
            return session;
        }

        /// <summary>
        /// For example, Script("# cue", "show") yields the five OpenTasks lines followed by those
        /// two, so the host is on the task page before the test's own lines run.
        /// </summary>
        private static string[] Script(params string[] lines) => OpenTasks.Concat(lines).ToArray();

        /// <summary>
        /// Reads the server's view of the task, so checks see what the backend stored rather than
        /// what the host shows.
        /// </summary>
        private static RecordState Task(HostSession session) => session.Store.Records[TaskId];

        /// <summary>
        /// The path holds the garden id in "N" format, the version folder 1.1, and the task id in
        /// default format. This file exists only while the task is held on this device.
        /// </summary>
        private static string LocalRecordFile(HostSession session)
            => Path.Combine(session.DataFolder, "App", Garden.ToString("N"), "1.1", "Data", "DataRecords", TaskId.ToString(), "record.json");

        /// <summary>As HostSession.Run, but runs <paramref name="cue"/> when the host reads the line "# cue" (the shell skips it).</summary>
        private static string RunWithCue(HostSession session, Action cue, params string[] lines)
        {
            // The original reader and writer are saved so the finally block can put them back.
            var (input, output, transcript) = (Console.In, Console.Out, new StringWriter());
            try
            {
                // The trailing newline makes the last script line a complete line for ReadLine.
                Console.SetIn(new CueReader(string.Join("\n", lines) + "\n", cue));
                Console.SetOut(transcript);
                // Passes the session's data folder so the host reuses the installed form and
                // account. The exit code is checked inside try, so the console is restored even
                // when this assertion fails.
                Assert.Equal(0, GardeLor.Host.Program.Run(new[] { "--data", session.DataFolder }));
            }
            finally
            {
                // Without this restore, later output in the test process would keep going into
                // this transcript or reading from the used-up script.
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return transcript.ToString();
        }

        private sealed class CueReader : StringReader
        {
            private readonly Action cue;
            public CueReader(string text, Action cue) : base(text) => this.cue = cue;
            /// <summary>
            /// The cue runs each time the host reads "# cue", after every earlier line has been
            /// handled and before the line is handed back.
            /// </summary>
            public override string ReadLine()
            {
                var line = base.ReadLine();
                if (line == "# cue") cue();
                return line;
            }
        }

        [Fact]
        public async Task Task_list_shows_the_open_task_with_the_count_from_the_hello_ping_online_and_offline()
        {
            await using var session = await StartWithAnnaAsync();

            // The cue comes right after OpenTasks, so the list is first loaded online. The
            // connection then drops before "show" prints the page again.
            var transcript = RunWithCue(session, () => ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = false,
                Script("# cue", "show"));

            // The count comes from the hello ping of the online load.
            Assert.Contains("TaskNotification: InlineNotificationViewModel {Message=\"1 new tasks available\"", transcript);
            Assert.Contains("#1 TaskRecordEntryViewModel {Title=\"Check plot B-12\", CreatorMail=\"Created by anna@example.com\"", transcript);
            Assert.Contains("Text=\"Tasks assigned to you.\"", transcript);
            // The network goes: the page says so.
            Assert.Contains("Text=\"You are offline. Only tasks on this device are shown.\"", transcript.Substring(transcript.LastIndexOf("> show", StringComparison.Ordinal)));
        }

        [Fact]
        public async Task Opening_a_task_takes_it_to_this_device_loads_it_into_the_form_and_change_device_gives_it_back()
        {
            await using var session = await StartWithAnnaAsync();

            // The first tap takes the task (assigned to this device, version and record loaded), the second opens it.
            var transcript = session.Run(Script("run InteractWithRecordEntry #1", "wait 3", "run InteractWithRecordEntry #1", "wait 3"));

            // Single also asserts that exactly one runtime has registered with the stub.
            var runtime = session.Store.Runtimes.Values.Single().Id;
            Assert.Equal(runtime, Task(session).RuntimeInstanceId);
            // The local copy holds the task's plot value, as loaded from the server.
            Assert.Contains("{\"Value\":\"B-12\",\"BrickId\":\"plot\"", File.ReadAllText(LocalRecordFile(session)));
            Assert.Contains("[shown SmapPresenterViewModel]", transcript);
            Assert.Contains("Title: \"Check plot B-12: Inspection\"", transcript);
            Assert.Contains("InputBrickViewModel {Header=\"Plot\", Value=\"B-12\"", transcript);

            // A new host run over the same data folder. It steps into the open record, asks to
            // change device and confirms with y.
            transcript = session.Run(Script("step Records 1", "run ChangeDevice", "y", "wait 5"));

            Assert.Contains("[confirm] Change device:", transcript);
            // Changing device releases the task on the server without completing it and deletes
            // the local copy.
            Assert.Null(Task(session).RuntimeInstanceId);
            Assert.Null(Task(session).CompletedDate);
            Assert.False(File.Exists(LocalRecordFile(session)));
        }

        [Fact]
        public async Task Handing_over_a_task_assigns_it_on_the_server_to_the_chosen_recipient()
        {
            await using var session = await StartWithAnnaAsync();

            // Takes the task, opens its submission, picks the second recipient in the list,
            // submits and confirms.
            var transcript = session.Run(Script("run InteractWithRecordEntry #1", "wait 3", "step Records 1", "run OpenTaskSubmission", "wait 3",
                "step TaskRecipient", "run OpenRecipientSelection", "run SelectRecipient #2", "run Submit", "y", "wait 10"));

            // The recipient list is printed with numbers, so #2 in the script is the recipient
            // named in the confirmation below.
            Assert.Contains("#3 \"carla@example.com\"", transcript);
            Assert.Contains("[confirm] Hand over task: Do you want to hand over this task to ben@example.com?", transcript);
            var task = Task(session);
            Assert.Equal("ben@example.com", task.AssignedToEmail);
            Assert.Null(task.RuntimeInstanceId);
            Assert.Null(task.CompletedDate);
            Assert.Equal(2, task.History.Last().Action);
            // Handed on, not done twice over: no negative count, one record sent.
            Assert.DoesNotContain("-1 new tasks", transcript);
            // Count=1 shows a single record was uploaded for the hand-over.
            Assert.Contains("Message=\"Sent successfully\", NotificationType=DeliverySuccessful, Count=1", transcript);
        }

        [Fact]
        public async Task A_task_taken_by_another_device_meanwhile_is_refused()
        {
            await using var session = await StartWithAnnaAsync();
            var otherDevice = Guid.NewGuid();

            // The server state changes under the store's lock after the list has loaded but before
            // the first tap. The host therefore still lists the task as free.
            var transcript = RunWithCue(session, () => { lock (session.Store.Sync) Task(session).RuntimeInstanceId = otherDevice; },
                Script("# cue", "run InteractWithRecordEntry #1", "wait 3", "run InteractWithRecordEntry #1", "wait 3"));

            // The other device's claim stands on the server.
            Assert.Equal(otherDevice, Task(session).RuntimeInstanceId);
            Assert.False(File.Exists(LocalRecordFile(session)));
            Assert.DoesNotContain("[shown SmapPresenterViewModel]", transcript);
            // The tap was refused (10324 WrongRuntime); the next tap tells why.
            Assert.Contains("[alert] Task changed on the server: This task has changed on the server since the list was loaded", transcript);
        }

        [Fact]
        public async Task A_task_released_on_the_server_keeps_its_local_copy_when_taking_it_over_is_cancelled()
        {
            await using var session = await StartWithAnnaAsync();
            // The first run takes the task, which creates the local record file.
            session.Run(Script("run InteractWithRecordEntry #1", "wait 3"));
            // Releases the task on the server between runs, without the host being told.
            lock (session.Store.Sync) Task(session).RuntimeInstanceId = null;

            // The hand-over's upload reads the server state first, finds the task held by no device and is cancelled;
            // the next tap on the task asks whether to take it over.
            var transcript = session.Run(Script("step Records 1", "run OpenTaskSubmission", "wait 3",
                "step TaskRecipient", "run OpenRecipientSelection", "run SelectRecipient #2", "run Submit", "y", "wait 10",
                "run ShowTaskPage", "wait 3", "run InteractWithRecordEntry #1", "n", "wait 3"));

            Assert.Contains("[confirm] Task changed elsewhere:", transcript);
            // Answering n to the take-over leaves the local copy on disk.
            Assert.True(File.Exists(LocalRecordFile(session)));
        }

        [Theory]
        [InlineData(true, false)]   // the token lacks the forwarding feature: the recipients cache is cleared
        [InlineData(false, true)]   // the backend refuses the recipients with 10211: the cache is deleted
        public async Task Handing_over_is_hidden_without_the_feature_or_the_permission(bool tasksEnabled, bool canForward)
        {
            await using var session = await StartWithAnnaAsync();
            // The token is replaced under the lock, so the backend never serves a half-built
            // token.
            lock (session.Store.Sync)
            {
                var t = session.Store.Tokens[Garden];
                // Copies every field of the installed token and varies only TasksEnabled and
                // CanForward.
                var changed = new TokenState
                {
                    TokenId = t.TokenId, Name = t.Name, Author = t.Author, Description = t.Description, OwnerUserId = t.OwnerUserId,
                    SecurityId = t.SecurityId, TasksEnabled = tasksEnabled, CanForward = canForward,
                };
                // Recipients, Versions and Assets are filled through their collections here, not
                // assigned.
                changed.Recipients.AddRange(t.Recipients);
                changed.Versions.AddRange(t.Versions);
                foreach (var asset in t.Assets) changed.Assets.Add(asset.Key, asset.Value);
                session.Store.Tokens[Garden] = changed;
            }

            // Takes the task, opens it, then opens the chooser that offers the hand-over.
            var transcript = session.Run(Script("run InteractWithRecordEntry #1", "wait 3", "run InteractWithRecordEntry #1", "wait 3",
                "run OpenRecordTransmissionChooser", "wait 1"));

            // The forward choice stays hidden and reports no error in both cases.
            Assert.Contains("ForwardRecordChoice: ForwardRecordChoiceViewModel {ErrorText=\"The record could not be handed over.\", HasError=false, IsVisible=false}", transcript);
            // Whichever way forwarding was withheld, no recipients cache remains on disk.
            Assert.False(File.Exists(Path.Combine(session.DataFolder, "App", Garden.ToString("N"), "taskRecipients.json")));
        }
    }
}
