/*
 * Records and plays audio for a brick, limiting recording to a maximum duration. It raises events
 * when the duration, the position, or the recording or playing state changes.
 */
using NodaTime;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public interface IAudioService
    {
        event EventHandler<DurationForBrick>? AudioDurationUpdated;
        event EventHandler<DurationForBrick>? AudioPositionUpdated;
        event EventHandler<string>? RecordingStateUpdated;
        event EventHandler<string>? PlayingStateUpdated;

        bool IsPlaying { get; }
        bool IsRecording { get; }
        bool IsRecordingAborted { get; }

        Task PausePlayingAsync();
        Task PlayAudioAsync();
        Task RecordAudioAsAacAsync(Duration maxDuration);
        /// <summary>
        /// If no position is given, it defaults to the default NodaTime Duration, which is zero.
        /// </summary>
        Task SeekInRecordingAsync(Duration position = default);
        void SetCurrentRecordContext(string brickAndIterationId, string fileName);
        Task StopPlayingAsync();
        Task StopRecordingAsync();

        void ReleaseFile();
    }
}
