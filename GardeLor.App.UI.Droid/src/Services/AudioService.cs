/*
 * Records microphone audio to an AAC file and plays it back, for one current item at a time chosen
 * through SetCurrentRecordContext, which supplies an id and a file path. One MediaRecorder and one
 * lazily created MediaPlayer share that path. isPrepared records whether Prepare has run on the
 * player and is cleared after each recording and each stop, so the next play or seek prepares it
 * again. Two Handler loops poll progress: one reports playback position, the other the recording
 * length or file duration. Each event carries the current id and is skipped while no id is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Media;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using NodaTime;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using Application = Android.App.Application;
using AudioAttributes = Android.Media.AudioAttributes;
using AudioContentType = Android.Media.AudioContentType;
using AudioSource = Android.Media.AudioSource;
using AudioUsageKind = Android.Media.AudioUsageKind;
using Stream = Android.Media.Stream;
using OutputFormat = Android.Media.OutputFormat;
using AudioEncoder = Android.Media.AudioEncoder;
using System.Drawing;
using Context = Android.Content.Context;
using Android.OS;
using Android.Media.Audiofx;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IAudioService), ServiceBehaviour.Singleton)]
    public sealed class AudioService : IAudioService
    {
        /// <summary>
        /// A new recorder is created for each recording, and ReleaseFile sets this to null, so
        /// other callers guard it with null checks.
        /// </summary>
        private MediaRecorder mediaRecorder;
        /// <summary>
        /// Created on the first play, seek or finished recording; kept until ReleaseFile or a
        /// failed play discards it.
        /// </summary>
        private MediaPlayer mediaPlayer;
        private string currentFilePath;
        /// <summary>
        /// True once Prepare has run on mediaPlayer; cleared on stop, after each recording, on an
        /// aborted recording and on release.
        /// </summary>
        private bool isPrepared;

        /// <summary>
        /// GetCurrentDuration subtracts this from the clock to report elapsed recording time.
        /// </summary>
        private Instant recordStartTime;

        private string currentBrickId;

        /// <summary>
        /// Set by StopPlayTimer so that a position callback already running returns without
        /// rescheduling itself.
        /// </summary>
        private bool positionTimerStopped;

        private Handler PositionTimeHandler;
        private Handler DurationHandler;

        public event EventHandler<DurationForBrick> AudioDurationUpdated;
        public event EventHandler<DurationForBrick> AudioPositionUpdated;
        public event EventHandler<string> RecordingStateUpdated;
        public event EventHandler<string> PlayingStateUpdated;

        public AudioService()
        {
            mediaRecorder = new MediaRecorder();
        }

        public bool IsPlaying
        {
            get
            {
                try
                {
                    // The player throws IllegalStateException when it is in a released or invalid
                    // state; that case is reported as not playing.
                    return mediaPlayer?.IsPlaying ?? false;
                }
                catch (Java.Lang.IllegalStateException)
                {
                    return false;
                }
            }
        }

        public bool IsRecording { get; private set; }

        public bool IsRecordingAborted { get; private set; }

        public Task PausePlayingAsync()
        {
            mediaPlayer?.Pause();

            if (currentBrickId != null)
            {
                PlayingStateUpdated?.Invoke(this, currentBrickId);
            }
            StopPlayTimer();
            return Task.CompletedTask;
        }

        public async Task PlayAudioAsync()
        {
            try
            {
                // Prepares lazily, so the first play after a recording or a context change loads
                // the file.
                await EnsurePlayerIsPreparedAsync();

                mediaPlayer?.Start();

                StartPlayTimer();
                
                if (currentBrickId != null)
                {
                    PlayingStateUpdated?.Invoke(this, currentBrickId);
                }
                
            }
            catch (Exception)
            {
                // On any failure, the timer stops and the player is reset and discarded so the
                // next call builds a new one. Listeners get a state event, and then the exception
                // is rethrown.
                StopPlayTimer();

                mediaPlayer?.Reset();
                mediaPlayer = null;
                if (currentBrickId != null)
                {
                    PlayingStateUpdated?.Invoke(this, currentBrickId);
                }

                throw;
            }
        }

        private async Task EnsurePlayerIsPreparedAsync()
        {
            if (!isPrepared)
            {
                var player = await InitializeMediaPlayerAsync();
                // Prepare is synchronous, and SeekTo(0) starts each prepared session at the
                // beginning of the file.
                player.Prepare();
                player.SeekTo(0);
                player.Completion += MediaPlayerOnCompletion;
                isPrepared = true;
            }
        }

        /// <summary>
        /// Returns the existing player as it is, so audio attributes and the data source are only
        /// set on a newly created player.
        /// </summary>
        private async Task<MediaPlayer> InitializeMediaPlayerAsync()
        {
            if (mediaPlayer != null)
            {
                return mediaPlayer;
            }
            
            mediaPlayer = new MediaPlayer();

            var builder = new AudioAttributes.Builder();
            builder.SetContentType(AudioContentType.Music);
            builder.SetUsage(AudioUsageKind.Media);
            builder.SetLegacyStreamType(Stream.Music);
            mediaPlayer.SetAudioAttributes(builder.Build());

            // Reads from currentFilePath, which SetCurrentRecordContext must have set first.
            await mediaPlayer.SetDataSourceAsync(currentFilePath);

            return mediaPlayer;
        }

        private void MediaPlayerOnCompletion(object sender, EventArgs eventArgs)
        {
            StopPlayTimer();

            if (currentBrickId != null)
            {
                PlayingStateUpdated?.Invoke(this, currentBrickId);
                // Position is reported as zero on completion, so listeners show the start of the
                // file again.
                AudioPositionUpdated?.Invoke(this, new DurationForBrick(currentBrickId, Duration.Zero));
            }
        }

        public async Task RecordAudioAsAacAsync(Duration maximumDuration)
        {
            // Without microphone permission the method returns quietly; RequestPermissionsAsync
            // has already shown a toast.
            var hasPermissions = await RequestPermissionsAsync();
            if (!hasPermissions)
            {
                return;
            }

            // Each recording gets a fresh recorder, and the previous one is released first.
            mediaRecorder?.Release();
            mediaRecorder = new MediaRecorder();

            InitializeMediaRecorder(maximumDuration);

            mediaRecorder.Prepare();
            mediaRecorder.Start();

            IsRecording = true;
            IsRecordingAborted = false;

            // Taken after Start, so reported elapsed time counts from when recording actually
            // began.
            recordStartTime = SystemClock.Instance.Now();

            StartRecordTimer();
            
            if (currentBrickId != null)
            {
                RecordingStateUpdated?.Invoke(this, currentBrickId);
            }
        }

        private void InitializeMediaRecorder(Duration maximumDuration)
        {
            if (mediaRecorder == null)
            {
                return;
            }

            mediaRecorder.Info += MediaRecorderOnInfo;
            
            mediaRecorder.SetAudioSource(AudioSource.Mic);
            mediaRecorder.SetOutputFormat(OutputFormat.Mpeg4);
            // The limit is given in milliseconds and cast to int; for example, 5 minutes becomes
            // 300000. When it is reached, the recorder raises Info, which MediaRecorderOnInfo
            // handles.
            mediaRecorder.SetMaxDuration((int) maximumDuration.ToTimeSpan().TotalMilliseconds);
            mediaRecorder.SetAudioEncoder(AudioEncoder.Aac);
            // AAC in an MPEG-4 container at 96 kbit/s, 44.1 kHz and two channels, written to
            // currentFilePath.
            mediaRecorder.SetAudioEncodingBitRate(96000);
            mediaRecorder.SetAudioSamplingRate(44100);
            mediaRecorder.SetAudioChannels(2);
            mediaRecorder.SetOutputFile(currentFilePath);
        }

        /// <summary>
        /// This is async void because it is an event handler. Only MaxDurationReached is acted on:
        /// the recorder is reset, then the same finishing path as a manual stop runs.
        /// </summary>
        private async void MediaRecorderOnInfo(object sender, MediaRecorder.InfoEventArgs infoEventArgs)
        {
            if (infoEventArgs.What != MediaRecorderInfo.MaxDurationReached)
            {
                return;
            }

            mediaRecorder?.Reset();

            await StopTimersAndUpdateStatesAsync();
        }

        public async Task StopRecordingAsync()
        {
            try
            {
                // Stop throws when the recorder is not in a recording state or has captured no
                // usable audio. Either way, the recorder is reset and the recording is marked
                // aborted instead of being finished.
                mediaRecorder?.Stop();
            }
            catch (Java.Lang.IllegalStateException)
            {
                ResetMediaRecorder();
                return;
            }
            catch (Java.Lang.RuntimeException)
            {
                ResetMediaRecorder();
                return; // not long enough
            }

            await StopTimersAndUpdateStatesAsync();
        }

        private void ResetMediaRecorder()
        {
            mediaRecorder?.Reset();
            StopRecordTimer();

            IsRecording = false;
            isPrepared = false;
            IsRecordingAborted = true;
            if (currentBrickId != null)
            {
                RecordingStateUpdated?.Invoke(this, currentBrickId);
            }
        }

        private async Task StopTimersAndUpdateStatesAsync()
        {
            StopRecordTimer();
            
            IsRecording = false;
            IsRecordingAborted = false;
            isPrepared = false;
            
            if (currentBrickId != null)
            {
                RecordingStateUpdated?.Invoke(this, currentBrickId);
            }

            // After the state event, the player is prepared so the file length can be read and
            // sent as the final duration.
            await EnsurePlayerIsPreparedAsync();

            if (currentBrickId != null)
            {
                // Reports the player's length in milliseconds, or zero when there is no player.
                AudioDurationUpdated?.Invoke(this,
                    new DurationForBrick(currentBrickId, Duration.FromMilliseconds(mediaPlayer?.Duration ?? 0)));
            }
        }

        /// <summary>
        /// With no argument the position is Duration.Zero, which seeks to the start.
        /// </summary>
        public async Task SeekInRecordingAsync(Duration position = default)
        {
            await EnsurePlayerIsPreparedAsync();

            var milliseconds = (int) position.ToTimeSpan().TotalMilliseconds;

            // A position past the end is clamped to the file length: for a 4000 ms file, a request
            // for 6000 ms seeks to 4000. The event still carries the requested position.
            if (milliseconds > mediaPlayer?.Duration)
            {
                milliseconds = mediaPlayer?.Duration ?? 0;
            }

            mediaPlayer?.SeekTo(milliseconds);

            if (currentBrickId != null)
            {
                AudioPositionUpdated?.Invoke(this, new DurationForBrick(currentBrickId, position));
            }
        }

        public void SetCurrentRecordContext(string brickAndIterationId, string fileName)
        {
            // The same id and path together is a no-op, so an ongoing recording or playback is not
            // torn down.
            if (currentBrickId == brickAndIterationId && currentFilePath == fileName)
            {
                return;
            }

            // Switching items releases the recorder and player first, then stores the new path and
            // id.
            ReleaseFile();
            currentFilePath = fileName;
            currentBrickId = brickAndIterationId;
        }

        public Task StopPlayingAsync()
        {
            StopPlayTimer();
            // Stop is only called on a prepared player; isPrepared is then cleared so the next
            // play prepares again.
            if (mediaPlayer != null && isPrepared)
            {
                mediaPlayer.Stop();
            }

            isPrepared = false;
            
            if (currentBrickId != null)
            {
                PlayingStateUpdated?.Invoke(this, currentBrickId);
                AudioPositionUpdated?.Invoke(this, new DurationForBrick(currentBrickId, Duration.Zero));
            }
            return Task.CompletedTask;
        }

        public void ReleaseFile()
        {
            // The recorder is reset before it is released. Both objects are then nulled, so later
            // calls either skip them through null checks or recreate them.
            mediaRecorder?.Reset();
            mediaRecorder?.Release();
            mediaRecorder = null;
            IsRecording = false;
            StopRecordTimer();

            mediaPlayer?.Release();
            mediaPlayer = null;
            StopPlayTimer();

            currentFilePath = null;
            isPrepared = false;
        }

        private async Task<bool> RequestPermissionsAsync()
        {
            var permissionResult = await Mvx.IoCProvider.Resolve<PermissionService>().RequestPermissionAsync(Android.Manifest.Permission.RecordAudio);
            // Every requested permission must come back as granted.
            if (permissionResult.All(p => p.Value == PermissionService.PermissionStatus.Granted))
            {
                return true;
            }
            else
            {

                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                var resources = activity.Resources;
                if (resources == null)
                {
                    return false;
                }

                // The rationale flag selects one of two string resources for the toast; a null
                // string falls back to empty text.
                var shouldShowRequestPermissionRationale = ActivityCompat.ShouldShowRequestPermissionRationale(activity,
                    Android.Manifest.Permission.RecordAudio);
                var message =
                    shouldShowRequestPermissionRationale
                        ? resources.GetString(Resource.String.microphone_permission_denied)
                          ?? ""
                        : resources.GetString(Resource.String.microphone_permission_request_manual)
                          ?? "";

                // The toast background is the colorToast resource, converted from a packed ARGB
                // int.
                var toastConfig = new ToastConfig(message)
                {
                    BackgroundColor = Color.FromArgb(
                        ContextCompat.GetColor(Application.Context, Resource.Color.colorToast)),
                    MessageTextColor = Color.White,
                };

                UserDialogs.Instance.Toast(toastConfig);

                return false;
            }
        }

        private void StartPlayTimer()
        {
            // The first position report comes after 150 ms, then every 50 ms through the
            // reschedule in NotifyPositionUpdated. The parameterless Handler posts to the calling
            // thread's looper.
            PositionTimeHandler = new Handler();
            PositionTimeHandler.PostDelayed(NotifyPositionUpdated, 150);
            positionTimerStopped = false;
        }

        private void StopPlayTimer()
        {
            // Pending callbacks are removed and the handler is disposed; the stopped flag covers a
            // callback that is already running.
            PositionTimeHandler?.RemoveCallbacks(NotifyPositionUpdated);
            PositionTimeHandler?.Dispose();
            PositionTimeHandler = null;
            positionTimerStopped = true;
        }

        private void NotifyPositionUpdated()
        {
            if (positionTimerStopped)
            {
                return;
            }

            // With no player, zero is reported once and polling ends.
            if (mediaPlayer == null)
            {
                if (currentBrickId != null)
                {
                    AudioPositionUpdated?.Invoke(this,
                        new DurationForBrick(currentBrickId, Duration.Zero));
                }
                return;
            }

            try
            {
                if (currentBrickId != null)
                {
                    AudioPositionUpdated?.Invoke(this,
                        new DurationForBrick(currentBrickId, Duration.FromMilliseconds(mediaPlayer.CurrentPosition)));
                }
            }
            catch (Java.Lang.IllegalStateException)
            {
                // nothing to do, player was probably released
            }

            // Rescheduling only happens while the handler exists; StopPlayTimer nulls it, which
            // ends the loop.
            PositionTimeHandler?.PostDelayed(NotifyPositionUpdated, 50);
        }

        private void StartRecordTimer()
        {
            DurationHandler = new Handler();
            DurationHandler.PostDelayed(NotifyDurationUpdated, 50);
        }

        private void StopRecordTimer()
        {
            DurationHandler?.RemoveCallbacks(NotifyDurationUpdated);
            DurationHandler?.Dispose();
            DurationHandler = null;
        }

        private void NotifyDurationUpdated()
        {
            // A null result ends the loop without rescheduling. When not recording, the value is
            // the prepared file's length.
            var duration = GetCurrentDuration();
            if (duration == null)
            {
                return;
            }

            if (currentBrickId != null)
            {
                AudioDurationUpdated?.Invoke(this,
                    new DurationForBrick(currentBrickId, duration.Value));
            }

            DurationHandler?.PostDelayed(NotifyDurationUpdated, 50);
        }

        private Duration? GetCurrentDuration()
        {
            if (!IsRecording)
            {
                if (mediaPlayer == null || !isPrepared)
                {
                    return null;
                }
                
                return Duration.FromMilliseconds(mediaPlayer.Duration);
            }

            if (recordStartTime != Instant.MinValue)
            {
                // Elapsed time is now minus the start: a start at 1000 ms and a now of 3500 ms
                // gives 2500 ms.
                return (SystemClock.Instance.Now() - recordStartTime);
            }

            return null;
        }

        public void Dispose()
        {
            mediaRecorder?.Dispose();
            mediaPlayer?.Dispose();
            PositionTimeHandler?.Dispose();
            DurationHandler?.Dispose();
        }
    }
}
