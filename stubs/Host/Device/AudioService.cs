// Console host: stands in for 010 AudioService (Android MediaRecorder / MediaPlayer).
// Audio is WAV files. Recording asks for a WAV file to "speak" (its bytes become the recording,
// cut to the maximum duration) or, with an empty answer, records silence for as long as the
// recording runs. Playing is silent: the position advances in real time to the file's length.
// Events are raised as the Android service raises them (state on start/stop, duration while
// recording and after, position while playing and zero at the end).
#nullable enable annotations
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;
using NodaTime;

namespace GardeLor.Host.Device
{
    [Service(typeof(IAudioService), ServiceBehaviour.Singleton)]
    public sealed class AudioService : IAudioService
    {
        private const int SampleRate = 8000; // silence: 8 kHz, 16 bit, mono
        private readonly object gate = new object();
        private string? currentFilePath;
        private string? currentBrickId;
        private byte[]? spokenWav;
        private DateTime recordStart;
        private Duration maxDuration;
        private Timer? recordTimer;
        private Timer? playTimer;
        private Duration position;
        private DateTime playStartedAt;
        private Duration playStartPosition;

        public event EventHandler<DurationForBrick>? AudioDurationUpdated;
        public event EventHandler<DurationForBrick>? AudioPositionUpdated;
        public event EventHandler<string>? RecordingStateUpdated;
        public event EventHandler<string>? PlayingStateUpdated;

        public bool IsPlaying { get; private set; }
        public bool IsRecording { get; private set; }
        public bool IsRecordingAborted { get; private set; }

        public void SetCurrentRecordContext(string brickAndIterationId, string fileName)
        {
            if (currentBrickId == brickAndIterationId && currentFilePath == fileName) return;
            ReleaseFile();
            currentFilePath = fileName;
            currentBrickId = brickAndIterationId;
        }

        public async Task RecordAudioAsAacAsync(Duration maxDuration)
        {
            Out.Line("[microphone] type the path of a WAV file to record (empty line = silence until stopped)");
            byte[]? wav = null;
            while (true)
            {
                Out.Write("wav> ");
                var path = (await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false))?.Trim();
                if (string.IsNullOrEmpty(path)) break;
                if (File.Exists(path) && WavDuration(wav = await File.ReadAllBytesAsync(path).ConfigureAwait(false)) != null) break;
                Out.Notice("not a WAV file: " + path);
                wav = null;
            }

            lock (gate)
            {
                spokenWav = wav;
                this.maxDuration = maxDuration;
                recordStart = DateTime.UtcNow;
                IsRecording = true;
                IsRecordingAborted = false;
                recordTimer = new Timer(_ => OnRecordTick(), null, 50, 200);
            }
            Out.Notice("recording" + (wav == null ? " silence" : string.Empty));
            Raise(RecordingStateUpdated);
        }

        private void OnRecordTick()
        {
            Duration elapsed;
            lock (gate)
            {
                if (!IsRecording) return;
                elapsed = Duration.FromTimeSpan(DateTime.UtcNow - recordStart);
            }
            if (maxDuration > Duration.Zero && elapsed >= maxDuration)
            {
                _ = StopRecordingAsync();
                return;
            }
            RaiseDuration(elapsed);
        }

        public Task StopRecordingAsync()
        {
            Duration elapsed;
            byte[]? wav;
            lock (gate)
            {
                if (!IsRecording) return Task.CompletedTask;
                IsRecording = false;
                recordTimer?.Dispose();
                recordTimer = null;
                elapsed = Duration.FromTimeSpan(DateTime.UtcNow - recordStart);
                if (maxDuration > Duration.Zero && elapsed > maxDuration) elapsed = maxDuration;
                wav = spokenWav;
                spokenWav = null;
            }

            if (currentFilePath == null)
            {
                IsRecordingAborted = true;
                Raise(RecordingStateUpdated);
                return Task.CompletedTask;
            }

            var bytes = wav != null ? Cut(wav, maxDuration) : Silence(elapsed);
            var directory = Path.GetDirectoryName(currentFilePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            File.WriteAllBytes(currentFilePath, bytes);
            IsRecordingAborted = false;
            position = Duration.Zero;
            Out.Notice("recorded " + currentFilePath);
            Raise(RecordingStateUpdated);
            RaiseDuration(WavDuration(bytes) ?? Duration.Zero);
            return Task.CompletedTask;
        }

        public Task PlayAudioAsync()
        {
            var length = FileDuration();
            lock (gate)
            {
                if (IsPlaying) return Task.CompletedTask;
                if (position >= length) position = Duration.Zero;
                IsPlaying = true;
                playStartedAt = DateTime.UtcNow;
                playStartPosition = position;
                playTimer = new Timer(_ => OnPlayTick(length), null, 150, 200);
            }
            Raise(PlayingStateUpdated);
            return Task.CompletedTask;
        }

        private void OnPlayTick(Duration length)
        {
            Duration now;
            bool finished;
            lock (gate)
            {
                if (!IsPlaying) return;
                now = playStartPosition + Duration.FromTimeSpan(DateTime.UtcNow - playStartedAt);
                finished = now >= length;
                position = finished ? Duration.Zero : now;
                if (finished)
                {
                    IsPlaying = false;
                    playTimer?.Dispose();
                    playTimer = null;
                }
            }
            if (finished) Raise(PlayingStateUpdated);
            RaisePosition(finished ? Duration.Zero : now);
        }

        public Task PausePlayingAsync()
        {
            lock (gate)
            {
                if (IsPlaying) position = playStartPosition + Duration.FromTimeSpan(DateTime.UtcNow - playStartedAt);
                StopPlayTimer();
            }
            Raise(PlayingStateUpdated);
            return Task.CompletedTask;
        }

        public Task StopPlayingAsync()
        {
            lock (gate)
            {
                StopPlayTimer();
                position = Duration.Zero;
            }
            Raise(PlayingStateUpdated);
            RaisePosition(Duration.Zero);
            return Task.CompletedTask;
        }

        /// <summary>A position past the end is clamped to the length; the event reports the position asked for.</summary>
        public Task SeekInRecordingAsync(Duration position = default)
        {
            var length = FileDuration();
            lock (gate)
            {
                this.position = position > length ? length : position;
                if (IsPlaying)
                {
                    playStartedAt = DateTime.UtcNow;
                    playStartPosition = this.position;
                }
            }
            RaisePosition(position);
            return Task.CompletedTask;
        }

        public void ReleaseFile()
        {
            lock (gate)
            {
                recordTimer?.Dispose();
                recordTimer = null;
                IsRecording = false;
                StopPlayTimer();
                currentFilePath = null;
                position = Duration.Zero;
            }
        }

        private void StopPlayTimer()
        {
            IsPlaying = false;
            playTimer?.Dispose();
            playTimer = null;
        }

        private Duration FileDuration()
        {
            var path = currentFilePath;
            if (path == null || !File.Exists(path)) return Duration.Zero;
            return WavDuration(File.ReadAllBytes(path)) ?? Duration.Zero;
        }

        private void Raise(EventHandler<string>? handler)
        {
            var brick = currentBrickId;
            if (brick != null) handler?.Invoke(this, brick);
        }

        private void RaiseDuration(Duration duration)
        {
            var brick = currentBrickId;
            if (brick != null) AudioDurationUpdated?.Invoke(this, new DurationForBrick(brick, duration));
        }

        private void RaisePosition(Duration duration)
        {
            var brick = currentBrickId;
            if (brick != null) AudioPositionUpdated?.Invoke(this, new DurationForBrick(brick, duration));
        }

        /// <summary>The play length of a PCM WAV file (data bytes / byte rate), or null when it is not one.</summary>
        public static Duration? WavDuration(byte[] wav)
        {
            if (!TryFindChunks(wav, out var byteRate, out _, out var dataLength) || byteRate <= 0) return null;
            return Duration.FromMilliseconds(dataLength * 1000L / byteRate);
        }

        private static bool TryFindChunks(byte[] wav, out int byteRate, out int dataOffset, out int dataLength)
        {
            byteRate = 0; dataOffset = 0; dataLength = 0;
            if (wav.Length < 12 || Ascii(wav, 0) != "RIFF" || Ascii(wav, 8) != "WAVE") return false;
            var offset = 12;
            while (offset + 8 <= wav.Length)
            {
                var id = Ascii(wav, offset);
                var size = BitConverter.ToInt32(wav, offset + 4);
                if (size < 0) return false;
                if (id == "fmt " && offset + 20 <= wav.Length) byteRate = BitConverter.ToInt32(wav, offset + 8 + 8);
                if (id == "data")
                {
                    dataOffset = offset + 8;
                    dataLength = Math.Min(size, wav.Length - dataOffset);
                    return byteRate > 0;
                }
                offset += 8 + size + (size & 1);
            }
            return false;
        }

        private static string Ascii(byte[] bytes, int offset) => System.Text.Encoding.ASCII.GetString(bytes, offset, 4);

        /// <summary>The WAV cut to the maximum duration (whole file when there is no maximum).</summary>
        private static byte[] Cut(byte[] wav, Duration max)
        {
            if (max <= Duration.Zero || !TryFindChunks(wav, out var byteRate, out var dataOffset, out var dataLength)) return wav;
            var allowed = (int)Math.Min(dataLength, (long)(max.TotalMilliseconds * byteRate / 1000));
            if (allowed >= dataLength) return wav;
            var result = new byte[dataOffset + allowed];
            Array.Copy(wav, result, result.Length);
            BitConverter.GetBytes(allowed).CopyTo(result, dataOffset - 4);
            BitConverter.GetBytes(result.Length - 8).CopyTo(result, 4);
            return result;
        }

        /// <summary>A PCM WAV of silence of the given length.</summary>
        public static byte[] Silence(Duration length)
        {
            var samples = (int)Math.Max(0, length.TotalMilliseconds * SampleRate / 1000);
            var dataLength = samples * 2;
            var stream = new MemoryStream(44 + dataLength);
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + dataLength);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));
                writer.Write(System.Text.Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                writer.Write((short)1);          // PCM
                writer.Write((short)1);          // mono
                writer.Write(SampleRate);
                writer.Write(SampleRate * 2);    // byte rate
                writer.Write((short)2);          // block align
                writer.Write((short)16);         // bits per sample
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(dataLength);
                writer.Write(new byte[dataLength]);
            }
            return stream.ToArray();
        }
    }
}
