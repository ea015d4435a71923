/*
 * Exposes an audio-record brick module to a view. It covers playback position, capped duration,
 * formatted time strings, and commands that forward to the module's play, pause, record and stop
 * operations. After the base class loads the module, BrickModuleLoaded subscribes to the module's
 * events, and their handlers raise property-change notifications. UnbindEvents removes the same
 * handlers. Commands are built lazily and cached in the fields at the end. Every command and
 * property tolerates a missing module by doing nothing or returning a zero, false or empty value.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using NodaTime;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(AudioRecorderViewModel))]
    public class AudioRecorderViewModel : AbstractBrickDetailViewModel<AudioRecordBrickModule>, IHasAsyncGoBackAction
    {
        public AudioRecorderViewModel(IMvxNavigationService navigationService, IUserDialogs userDialogs,
            ILogService logService, ISmapModuleCache smapModuleCache) : base(navigationService, logService,
            userDialogs, smapModuleCache)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (smapModuleCache == null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }

        /// <summary>
        /// With no module, reading gives Duration.Zero and assigning is ignored. Assigning asks the
        /// module to seek rather than storing the value.
        /// </summary>
        public Duration CurrentPosition
        {
            get => BrickModule?.CurrentPosition ?? Duration.Zero;
            set => BrickModule?.SeekPositionInAudio(value);
        }

        /// <summary>
        /// The NodaTime pattern escapes the colon and shows minutes with two-digit seconds, so 75
        /// seconds formats as "1:15".
        /// </summary>
        public string CurrentPositionString => CurrentPosition.ToString("m\\:ss",
            CultureInfo.CurrentCulture);

        /// <summary>
        /// The getter caps the module's duration at MaximumDuration: a 6-minute recording with a
        /// 5-minute maximum reads as 5:00. The setter compares against the module's raw, uncapped
        /// value, and it notifies only when that value actually changes.
        /// </summary>
        public Duration Duration
        {
            get => BrickModule != null
                ? BrickModule.Duration > MaximumDuration ? MaximumDuration : BrickModule.Duration
                : Duration.Zero;
            set
            {
                if (BrickModule == null || BrickModule.Duration == value)
                {
                    return;
                }

                BrickModule.Duration = value;
                RaisePropertyChanged(nameof(Duration));
            }
        }

        [DependsOn(nameof(Duration))]
        public string DurationString => AppResources.AudioRecorder_DurationString.FormatWith(ShortDurationString,
            GetMinuteStringWithCorrectPluralization(Duration));

        [DependsOn(nameof(Duration))]
        public string ShortDurationString =>
            Duration.ToString("m\\:ss",
                CultureInfo.CurrentCulture);

        public string Header => Brick?.Label ?? string.Empty;

        public string FilePath => BrickModule?.FilePath;

        public bool IsPlaying => BrickModule?.IsPlaying ?? false;
        public bool IsRecording => BrickModule?.IsRecording ?? false;

        /// <summary>
        /// The play view is shown once the module's data field carries a non-empty checksum, which
        /// is treated here as the sign that a recording exists.
        /// </summary>
        public bool ShowPlayView => !string.IsNullOrEmpty(BrickModule?.DataField?.CheckSum);

        public Duration MaximumDuration => BrickModule?.MaximumDuration ?? Duration.Zero;

        public string MaximumDurationString => string.Format(AppResources.AudioRecorderViewModel_MaximumDurationString,
            MaximumDuration.ToString("m\\:ss",
                CultureInfo.CurrentCulture), GetMinuteStringWithCorrectPluralization(MaximumDuration));

        /// <summary>
        /// The singular word is returned only for exactly one minute. Zero, 1:30 and 2:00 all get
        /// the plural word.
        /// </summary>
        public string GetMinuteStringWithCorrectPluralization(Duration span)
        {
            return span.Equals(Duration.FromMinutes(1))
                ? AppResources.AudioRecorderViewModel_MinuteString
                : AppResources.AudioRecorderViewModel_MinutesString;
        }

        /// <summary>
        /// The lambda reads BrickModule when it executes, not when the command is created. A
        /// command built before the module loads still works after it loads.
        /// </summary>
        public AsyncCommand PausePlayCommand => pausePlayCommand ??= new AsyncCommand(async () =>
        {
            if (BrickModule is { } brickModule)
            {
                await brickModule.PausePlayAudioAsync();
            }
        });

        public AsyncCommand PlayCommand => playCommand ??= new AsyncCommand(async () =>
        {
            if (BrickModule is { } brickModule)
            {
                await brickModule.PlayAudioAsync();
            }
        });

        public AsyncCommand RecordCommand => recordCommand ??= new AsyncCommand(async () =>
        {
            if (BrickModule is { } brickModule)
            {
                await brickModule.RecordAudioAsync();
            }
        });

        public Instant? RecordTimestamp => BrickModule?.DataField?.Timestamp;

        public AsyncCommand ResetCommand => resetCommand ??= new AsyncCommand(ResetAsync);

        public AsyncCommand StopPlayCommand => stopPlayCommand ??= new AsyncCommand(async () =>
        {
            if (BrickModule is { } brickModule)
            {
                await brickModule.StopPlayAudioAsync();
            }
        });

        public AsyncCommand StopRecordCommand => stopRecordCommand ??= new AsyncCommand(async () =>
        {
            if (BrickModule is { } brickModule)
            {
                await brickModule.StopRecordAudioAsync();
            }
        });

        private AudioRecordBrick Brick => BrickModule?.Brick;

        /// <summary>
        /// When the module is not recording, the view closes at once. While recording, the user is
        /// asked to confirm. Declining keeps the view open with recording still running. Confirming
        /// stops the recording before the view closes.
        /// </summary>
        public async Task ExecuteGoBackActionAsync()
        {
            if (BrickModule == null || !IsRecording)
            {
                await NavigationService.Close(this);
                return;
            }

            if (!await userDialogs.ConfirmAsync(Messages.AudioRecorderLeaving))
            {
                return;
            }

            await BrickModule.StopRecordAudioAsync();
            await NavigationService.Close(this);
        }

        /// <summary>
        /// Each call adds another set of handlers to the current module. UnbindEvents must later
        /// run against this same module instance to detach them.
        /// </summary>
        protected override void BrickModuleLoaded()
        {
            var brickModule = BrickModule;
            if (brickModule == null)
            {
                return;
            }

            brickModule.PlayerPositionChanged += HandlePlayerPositionChanged;
            brickModule.DurationChanged += HandleDurationChanged;
            brickModule.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;

            // Runs after the subscriptions are in place, so position or duration changes raised
            // from here reach the handlers.
            brickModule.SetCurrentAudioServiceContext();
        }

        /// <summary>
        /// Raises both the raw value and its formatted string, because bindings to either one need
        /// to refresh.
        /// </summary>
        private void HandlePlayerPositionChanged()
        {
            RaisePropertyChanged(() => CurrentPosition);
            RaisePropertyChanged(() => CurrentPositionString);
        }

        private void HandleDurationChanged()
        {
            RaisePropertyChanged(() => Duration);
            RaisePropertyChanged(() => DurationString);
            RaisePropertyChanged(() => ShortDurationString);
        }

        /// <summary>
        /// PausePlayAudioAsync runs before the confirmation dialog and regardless of the answer.
        /// Declining the delete does not undo that call.
        /// </summary>
        private async Task ResetAsync()
        {
            if (BrickModule == null)
            {
                return;
            }

            await BrickModule.PausePlayAudioAsync();

            var reallyDelete = await userDialogs.ConfirmAsync(Messages.DeleteAudioRecording);
            if (!reallyDelete)
            {
                return;
            }

            await BrickModule.ResetBrickAsync();
        }

        /// <summary>
        /// Detaches the three handlers added in BrickModuleLoaded. If BrickModule has changed since
        /// then, the old module keeps its handlers and keeps this view model reachable.
        /// </summary>
        public void UnbindEvents()
        {
            var brickModule = BrickModule;
            if (brickModule == null)
            {
                return;
            }

            brickModule.PlayerPositionChanged -= HandlePlayerPositionChanged;
            brickModule.DurationChanged -= HandleDurationChanged;
            brickModule.BrickModuleChanged -= RaiseAllPropertiesChangedWithoutWait;
        }

        /// <summary>
        /// Backing fields for the lazily created commands above. Each one is built on first access
        /// and then reused.
        /// </summary>
        private AsyncCommand pausePlayCommand;
        private AsyncCommand playCommand;
        private AsyncCommand recordCommand;
        private AsyncCommand stopPlayCommand;
        private AsyncCommand stopRecordCommand;
        private AsyncCommand resetCommand;
    }
}
