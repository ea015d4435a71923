/*
 * Drives the app end to end through a console host session fed with text commands such as run,
 * step, set, back, close and wait, then checks the printed transcript and the record.json of the
 * draft on disk. Each form test starts a session, installs the Garden Inspection form from an
 * install link, opens a new draft with a fixed command sequence, and scripts its brick
 * interactions. After cuts the transcript into per-command blocks so an assertion targets the
 * output of one command. One test exercises ExtendedLock directly, and Wav builds the audio file
 * fed to the recorder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Filling a form page of the installed Garden Inspection (every brick type), its visibility rules and
    /// calculations, and the drafts (continue, rename, delete), run in the console host against the backend stand-in.
    /// </summary>
    public class FormJobTests
    {
        /// <summary>
        /// The install link carries this token, and RecordFolders uses it with the dashes removed
        /// as the app's folder name.
        /// </summary>
        private const string GardenToken = "6f1c2d3e-0000-4000-8000-000000000001";

        /// <summary>
        /// The asset files are located by climbing from the test binary folder to the first
        /// ancestor that holds a stubs folder.
        /// </summary>
        private static readonly string Assets = Path.Combine(RepoRoot(new DirectoryInfo(AppContext.BaseDirectory)), "stubs", "Backend", "data", "assets");
        private static readonly string Picture = Path.Combine(Assets, "plot-map.png");
        private static readonly string Pdf = Path.Combine(Assets, "care-guide.pdf");

        /// <summary>
        /// Climbs parent by parent until a directory containing "stubs" is found.
        /// </summary>
        private static string RepoRoot(DirectoryInfo d) => Directory.Exists(Path.Combine(d.FullName, "stubs")) ? d.FullName : RepoRoot(d.Parent!);

        // Installs Garden Inspection from its link; the link's sync may greet with the system message ("n" answers it,
        // else it is an unknown command).
        private static async Task<HostSession> StartWithGardenAsync()
        {
            var session = await HostSession.StartAsync();
            // "n" answers the system message a sync may show; when no message appears, the host
            // reports it as an unknown command and the run goes on.
            session.Run("wait 3", "link gardelor://gardelor.com/install?token=" + GardenToken + "&secid=gi-7Q2xK9mP", "n", "wait");
            return session;
        }

        /// <summary>
        /// Opens the first form tile, steps to its first regular page and starts a new draft, then
        /// waits a second for the page to build.
        /// </summary>
        private static readonly string[] OpenNewDraft =
            { "wait 3", "run HandleSmapClick #1", "step SmapPages", "step RegularPages 1", "run OpenNewDraft", "wait 1" };

        /// <summary>
        /// Joins the command groups into one flat script in the given order.
        /// </summary>
        private static string[] Script(params string[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>What the app printed after the command (up to the next command); n-th occurrence, 1-based.</summary>
        private static string After(string transcript, string command, int n = 1)
        {
            // The transcript separates commands with a line break and "> ", so each block starts
            // with its command; requiring a line break right after the command keeps "run Open"
            // from matching "run OpenDrafts".
            var blocks = transcript.Split("\n> ").Where(b => b.StartsWith(command + "\n", StringComparison.Ordinal)).ToList();
            // The failure message carries the whole transcript to show what the app printed
            // instead.
            Assert.True(blocks.Count >= n, "no output after '" + command + "' #" + n + ":\n" + transcript);
            return blocks[n - 1];
        }

        /// <summary>
        /// Each draft has one folder under the form's version 1.1 data path; the tests expect at
        /// most one.
        /// </summary>
        private static string[] RecordFolders(HostSession session) =>
            Directory.GetDirectories(Path.Combine(session.DataFolder, "App", GardenToken.Replace("-", string.Empty), "1.1", "Data", "DataRecords"));

        /// <summary>The draft's stored data fields by brick id (DataRecordRepo's record.json).</summary>
        private static (JObject Record, Dictionary<string, JObject> Fields) StoredDraft(HostSession session)
        {
            // Dates stay strings, as stored.
            using var reader = new Newtonsoft.Json.JsonTextReader(new StreamReader(Path.Combine(Assert.Single(RecordFolders(session)), "record.json")))
                { DateParseHandling = Newtonsoft.Json.DateParseHandling.None };
            // Assert.Single above fails unless exactly one draft folder exists.
            var record = JObject.Load(reader);
            // Keyed by brick id; ToDictionary would throw if a brick were stored twice.
            return (record, record["Data"]!.Cast<JObject>().ToDictionary(f => (string)f["BrickId"]!));
        }

        [Fact]
        public async Task New_draft_shows_its_bricks_in_order_by_section_scrolls_to_a_section_and_saves_each_change()
        {
            // The session is disposed asynchronously at the end of the test, even when an
            // assertion fails.
            await using var session = await StartWithGardenAsync();

            // Entry 2 of brick 16 is the condition choice that is later stored as "Fair".
            var transcript = session.Run(Script(OpenNewDraft, new[]
            {
                "run ScrollToSection ActiveSections#2",
                "step Bricks 6", "set Value \"B-12\"", "back",
                "step Bricks 16", "step Entries 2", "set IsSelected true",
            }));

            // The page as printed right after the draft opened, before any change.
            var page = After(transcript, "run OpenNewDraft");
            string[] order = { "Header=\"General\"", "Header=\"Plot\"", "Header=\"Condition\"", "Header=\"Damage found\"", "Header=\"Harvest\"",
                "Header=\"Plants counted\"", "Header=\"Total value\"", "Header=\"Beds\"", "Header=\"Sign-off\"", "Header=\"Signature\"", "Title=\"Soil details\"" };
            // Every header must be present (no -1), and the positions must already be ascending,
            // so the bricks print in this order.
            var positions = order.Select(b => page.IndexOf(b, StringComparison.Ordinal)).ToList();
            Assert.DoesNotContain(-1, positions);
            Assert.Equal(positions.OrderBy(p => p), positions);
            Assert.Contains("ActiveSections: 3 item(s)", page);
            Assert.DoesNotContain("Header=\"Damage\"", page); // its section waits for the checkbox
            Assert.Contains("[scrolled to Bricks#40]", transcript); // the Harvest section heading
            // Each change was saved to the draft on disk.
            var (record, fields) = StoredDraft(session);
            Assert.Equal("B-12", (string)fields["plot"]["Value"]!);
            Assert.Equal("Fair", (string)fields["condition"]["Value"]!);
            // The draft's title starts from the form's own text before any rename.
            Assert.StartsWith("Inspection ", (string)record["Title"]!);
            Assert.Equal("Record", (string)record["RecordType"]!);
        }

        [Fact]
        public async Task Every_brick_type_takes_its_value_and_shows_a_validation_error_until_mended()
        {
            // A unique temp file, so parallel runs do not share the recording.
            var wav = Path.Combine(Path.GetTempPath(), "gardelor-voice-" + Guid.NewGuid().ToString("N") + ".wav");
            // Two seconds of audio; the stored AudioDuration below must read 0:00:02.
            File.WriteAllBytes(wav, Wav(TimeSpan.FromSeconds(2)));
            await using var session = await StartWithGardenAsync();

            // Each wrong value is followed by the value that mends it, so the output after each
            // can be checked separately.
            var transcript = session.Run(Script(OpenNewDraft, new[]
            {
                // text (required, pattern), text full screen, date, time, date and time
                "step Bricks 6", "set Value B12", "set Value B-12", "back",
                "step Bricks 8", "run OpenFullScreen", "set Value \"Aphids on the roses\"", "close",
                "step Bricks 10", "set Date 2024-06-01", "back",
                "step Bricks 12", "set Time 08:30:00", "back",
                "step Bricks 14", "set Date 2024-07-01", "set Time 09:15:00", "back",
                // select, multi-select, e-mail, scan, GPS, rating
                "step Bricks 16", "step Entries 3", "set IsSelected true", "back", "back",
                "step Bricks 18", "step Entries 1", "set IsSelected true", "back", "step Entries 2", "set IsSelected true", "back", "back",
                "step Bricks 22", "set Value anna@", "set Value anna@example.com", "back",
                "step Bricks 24", "run ScanCode", "XX1", "GL123456", "back",
                "step Bricks 30", "run GetCurrentPosition", "52.52,13.40", "back",
                "step Bricks 32", "set Value 4", "back",
                // hyperlink, phone call, static image (detail) and attachment (opened)
                "step Bricks 26", "back", "step Bricks 28", "back",
                "step Bricks 35", "run OpenPhotoViewer", "close",
                "step Bricks 37", "run OpenAttachment", "back",
                // number (range), decimal, data-set search and detail
                "step Bricks 42", "set DisplayValue 1200", "set DisplayValue 12", "back",
                "step Bricks 44", "set DisplayValue 2.5", "back",
                "step Bricks 56", "run Search", "set SearchString basil", "run NavigateToDetail SearchResults#1", "run Accept",
                // repeat group: add two iterations, delete the second, open the first again
                "step Bricks 58", "run AddIteration", "step Bricks 2", "set Value \"North bed\"", "back",
                "run CreateNewIteration", "step Bricks 2", "set Value \"South bed\"", "back", "close", "close",
                "step Bricks 58", "run RemoveIteration Iterations#2", "y", "run NavigateToIteration Iterations#1", "close",
                // timestamp, signature (the pad hands a file), subpage group
                "step Bricks 63", "run Timestamp", "back",
                "step Bricks 65", "run TakeSignature", "draw " + Picture,
                "step Bricks 67", "run NavigateToDetail", "step Bricks 4", "set Value Loam", "back", "close",
                // the damage section: photo (take, choose, annotate), attachment, sketch, audio
                "step Bricks 20", "set Value true", "back",
                "step Bricks 47", "run TakePicture", Picture, "run ChoosePicture", Picture, "run OpenPhotoDrawingView", "draw " + Picture,
                "step Bricks 49", "run Attach", Pdf, "back",
                "step Bricks 53", "run EditSketch", "draw " + Picture,
                "step Bricks 51", "run OpenAudioRecorder", "run Record", wav, "run StopRecord", "close", "step Bricks 51", "back",
                "wait",
            }));
            // The recorder has already stored its copy in the draft, so the source file is no
            // longer needed.
            File.Delete(wav);

            // Validation errors shown on a wrong value, gone once mended.
            (string Wrong, string Error, string Mended)[] validations =
            {
                ("step Bricks 6", "ValidationErrorText: \"This field is required.\"", "set Value B-12"), // required plot, before any input
                ("set Value B12", "ValidationErrorText: \"Invalid input: Letter, dash, number\"", "set Value B-12"),
                ("set Value anna@", "ValidationErrorText: \"Please enter a valid email address.\"", "set Value anna@example.com"),
                ("set DisplayValue 1200", "ValidationErrorText: \"The value must be between 0 and 1000.\"", "set DisplayValue 12"),
            };
            // After takes the first occurrence, so "set Value B-12" refers to the first mend of
            // the plot, which clears both the required error and the pattern error.
            foreach (var (wrong, error, mended) in validations)
            {
                Assert.Contains(error, After(transcript, wrong));
                Assert.Contains("ValidationErrorText: \"\"", After(transcript, mended));
            }
            // The scan rejected "XX1" by its pattern and accepted the next code.
            Assert.Contains("[scan: code not accepted, scan again]", transcript);
            Assert.Contains("Url: https://www.example.com/garden-guide", After(transcript, "step Bricks 26"));
            Assert.Contains("PhoneNumberUri: tel:+49 30 1234567", After(transcript, "step Bricks 28"));
            Assert.Contains("[shown StaticImageDetailViewModel]", transcript);
            Assert.Contains("[file shown] application/pdf", transcript);
            Assert.Contains("[shown InputBrickFullScreenViewModel]", transcript);
            // The second visit to the repeat group shows both added iterations.
            Assert.Contains("Iterations: 2 item(s)", After(transcript, "step Bricks 58", 2));
            Assert.Contains("Iterations: 1 item(s)", After(transcript, "run RemoveIteration Iterations#2"));
            Assert.Contains("IterationHeader: \"Bed 1\"", After(transcript, "run NavigateToIteration Iterations#1"));
            // No command may report a failure anywhere in the run.
            Assert.DoesNotContain("failed:", transcript);

            var (_, f) = StoredDraft(session);
            var values = new Dictionary<string, string>
            {
                ["plot"] = "B-12", ["notes"] = "Aphids on the roses", ["inspected"] = "2024-06-01", ["start-time"] = "08:30:00",
                ["visit"] = "2024-07-01T09:15:00", ["condition"] = "Poor", ["contact"] = "anna@example.com", ["tag"] = "GL123456",
                ["rating"] = "4", ["count"] = "12", ["price"] = "2.5", ["soil-type"] = "Loam", ["has-damage"] = "True",
            };
            // Values compare as strings; dates and times stay as stored text, and the checkbox's
            // boolean reads as "True".
            foreach (var (brick, value) in values) Assert.Equal(value, (string)f[brick]["Value"]!);
            // The selection order is the order the entries were ticked: entry 1, then entry 2.
            Assert.Equal(new[] { "Tomato", "Basil" }, f["crops"]["Values"]!.Select(v => (string)v!));
            // The latitude comes from the "52.52,13.40" answer given to the position request.
            Assert.Equal(52.52, (double)f["location"]["Latitude"]!);
            Assert.Equal("Basil", (string)f["plant"]["Value"]!["name"]!);
            // Only the first iteration remains after the second was removed, and its bed-name
            // holds "North bed".
            Assert.Equal("North bed", (string)Assert.Single(f["beds"]["Values"]!)!.Single(v => (string)v["BrickId"]! == "bed-name")["Value"]!);
            Assert.NotNull((string)f["signed-at"]["Value"]!);
            // Each file brick must store the expected content type and a file named by its FileId
            // inside the draft's folder.
            foreach (var (brick, type) in new[] { ("damage-photo", "image/jpeg"), ("damage-docs", "application/pdf"), ("damage-sketch", "image/png"),
                         ("damage-voice", "audio/mp4"), ("signature", "image/png") })
            {
                Assert.Equal(type, (string)f[brick]["ContentType"]!);
                Assert.True(File.Exists(Path.Combine(Assert.Single(RecordFolders(session)), (string)f[brick]["FileId"]!)), brick);
            }
            Assert.NotNull(f["damage-photo"]["Meta"]!["OriginalFile"]!["FileId"]); // annotated: the original is kept
            Assert.Equal("0:00:02", (string)f["damage-voice"]["Meta"]!["AudioDuration"]!);
        }

        [Fact]
        public async Task Bricks_appear_and_disappear_and_results_recompute_as_their_watched_values_change()
        {
            await using var session = await StartWithGardenAsync();

            var transcript = session.Run(Script(OpenNewDraft, new[]
            {
                "step Bricks 42", "set DisplayValue 120", "back", "step Bricks 44", "set DisplayValue 2.5", "back",
                "step Bricks 46", "set Date 2024-03-01", "back", "step Bricks 48", "set Date 2024-06-01", "back",
                "step Bricks 6", "set Value B-12", "back", "step Bricks 16", "step Entries 3", "set IsSelected true", "back", "back",
                "show",
                "step Bricks 20", "set Value true", "back", "show",
                "step Bricks 47", "run TakePicture", Picture, "back", "show",
                "step Bricks 20", "set Value false", "back", "step Bricks 42", "set DisplayValue 50", "back", "show",
            }));

            // Finds the state line of the brick with this header; SingleOrDefault returns null
            // when the brick is hidden and throws if two lines match.
            string Brick(string state, string header) =>
                state.Split('\n').SingleOrDefault(l => l.Contains("{Header=\"" + header + "\"", StringComparison.Ordinal));
            // The first snapshot: count 120 × price 2.5 gives 300, and 2024-03-01 to 2024-06-01 is
            // 31 + 30 + 31 = 92 days.
            var filled = After(transcript, "show", 1);
            Assert.Contains("Value=\"300\"", Brick(filled, "Total value"));
            Assert.Contains("Value=\"Plot B-12: Poor\"", Brick(filled, "Summary"));
            Assert.Contains("Value=\"92 days\"", Brick(filled, "Growing time"));
            Assert.NotNull(Brick(filled, "Large harvest: buyer")); // count > 100
            Assert.Null(Brick(filled, "Damage"));
            // Ticking the damage checkbox adds a fourth active section with the photo brick.
            var ticked = After(transcript, "show", 2);
            Assert.Contains("ActiveSections: 4 item(s)", ticked);
            Assert.NotNull(Brick(ticked, "Photo"));
            Assert.Null(Brick(ticked, "Why poor?")); // waits for the photo too
            // After the photo is taken, the brick that also waits for it appears.
            Assert.NotNull(Brick(After(transcript, "show", 3), "Why poor?"));
            // Unticking hides the damage section again, and count 50 × 2.5 gives 125, below the
            // 100 threshold of the buyer brick.
            var reset = After(transcript, "show", 4);
            Assert.Contains("ActiveSections: 3 item(s)", reset);
            Assert.Null(Brick(reset, "Photo"));
            Assert.Null(Brick(reset, "Large harvest: buyer"));
            Assert.Contains("Value=\"125\"", Brick(reset, "Total value"));

            var (_, f) = StoredDraft(session);
            Assert.Equal(125.0, (double)f["total"]["Value"]!);
            Assert.Equal(92.0, (double)f["growing-days"]["Value"]!); // hidden from the user, still calculated
            Assert.Equal(1, (int)f["damage-photo"]["Meta"]!["ActiveState"]!); // kept, but inactive with its section
        }

        [Fact]
        public async Task Draft_is_continued_from_the_tile_and_the_list_renamed_within_25_characters_and_deleted()
        {
            await using var session = await StartWithGardenAsync();
            // The first run creates a draft with plot A-1 and leaves it, so the tile has a last
            // modified record to continue.
            session.Run(Script(OpenNewDraft, new[] { "step Bricks 6", "set Value A-1", "back", "close", "wait" }));

            // The first name has 26 characters and must be refused; the second, without one "!",
            // has exactly 25 and is accepted.
            var transcript = session.Run(
                "wait 3", "run HandleSmapClick #1", "step SmapPages", "step RegularPages 1", "step LastModifiedDataRecord", "run Open",
                "run RenameRecord", "set DraftName \"North plot, second visit!!\"", "set DraftName \"North plot, second visit!\"",
                "run RenameRecord", "close",
                "menu", "run OpenDrafts", "run InteractWithRecordEntry #1", "close",
                "step Records 1", "run OpenRenameRecordDialog", "set DraftName \"Bed check\"", "run RenameRecord", "wait");
            // After takes the first "run Open" block, which shows the plot value kept in the
            // draft.
            Assert.Contains("Value=\"A-1\"", After(transcript, "run Open")); // the tile continued the draft
            var tooLong = After(transcript, "set DraftName \"North plot, second visit!!\"");
            Assert.Contains("ValidationErrorText: \"The name must not be longer than 25 characters.\"", tooLong);
            Assert.Contains("RenameRecordCommand \"Rename\" [cannot run]", tooLong);
            // The second rename block shows the new name placed before the form's name in the
            // title.
            Assert.Contains("Title: \"North plot, second visit!: Inspection\"", After(transcript, "run RenameRecord", 2));
            Assert.Contains("TaskRecordEntryViewModel {Title=\"North plot, second visit!\"", After(transcript, "run OpenDrafts"));
            Assert.Contains("Value=\"A-1\"", After(transcript, "run InteractWithRecordEntry #1"));
            // The third rename, done from the drafts list, renames the entry to "Bed check", which
            // also reaches record.json.
            Assert.Contains("TaskRecordEntryViewModel {Title=\"Bed check\"", After(transcript, "run RenameRecord", 3));
            Assert.Equal("Bed check", (string)StoredDraft(session).Record["Title"]!);

            // Deletes the only draft from the list, confirms with "y", then reopens the list and
            // the form page to see that it is gone.
            transcript = session.Run("wait 3", "run HandleSmapClick #1", "menu", "run OpenDrafts", "step Records 1", "run Delete", "y", "wait",
                "close", "menu", "run OpenDrafts", "close", "step SmapPages", "step RegularPages 1");
            // The second drafts list of this run is the one opened after the deletion.
            Assert.Contains("Records: 0 item(s)", After(transcript, "run OpenDrafts", 2));
            Assert.Contains("HasLastModifiedDataRecord: false", After(transcript, "step RegularPages 1"));
            // Deleting the draft also removes its folder from disk.
            Assert.Empty(RecordFolders(session));
        }

        [Fact]
        public async Task Auto_save_still_running_when_its_record_is_closed_completes_without_fault()
        {
            // The save is held inside the lock until the completion source is set.
            var extendedLock = new ExtendedLock();
            var running = new TaskCompletionSource();
            var saved = false;
            var save = extendedLock.DoLatestWithLockAsync(async () => { await running.Task; saved = true; });

            // Disposing while the save is still running must neither cancel nor fault it.
            extendedLock.Dispose(); // the record's module goes while its save runs
            running.SetResult();
            // Awaiting fails the test if the save faulted; otherwise saved shows that it ran to
            // the end.
            await save;

            Assert.True(saved);
        }

        /// <summary>A silent 8 kHz 16-bit mono WAV (the microphone stand-in records its bytes).</summary>
        private static byte[] Wav(TimeSpan length)
        {
            // Sample rate times two bytes per sample times seconds: 8000 × 2 × 2 gives 32000 bytes
            // for two seconds.
            var data = (int)(8000 * 2 * length.TotalSeconds);
            using var stream = new MemoryStream();
            using var w = new BinaryWriter(stream);
            // The RIFF size counts the 36 header bytes after it plus the data; the format chunk is
            // 16 bytes long, format 1, one channel.
            w.Write("RIFF"u8.ToArray()); w.Write(36 + data); w.Write("WAVEfmt "u8.ToArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
            // Sample rate 8000, byte rate 16000, block align 2 and 16 bits, then the data chunk of
            // zero bytes, which is silence.
            w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8.ToArray()); w.Write(data); w.Write(new byte[data]);
            return stream.ToArray();
        }
    }
}
