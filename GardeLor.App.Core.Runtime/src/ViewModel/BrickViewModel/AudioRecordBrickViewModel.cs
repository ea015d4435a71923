/*
 * Presents an audio recording brick. Its header and information texts are built from the module's
 * duration and the saved recording's timestamp, shown in the local time zone. One command
 * navigates to the recorder view with the module's descriptor, and a reset command clears the
 * brick and then refreshes all bindings. Duration changes from the module re-raise the two text
 * properties.
 */
using MvvmCross.Navigation;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "AudioRecord", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class AudioRecordBrickViewModel : AbstractFileViewModel<AudioRecordBrickModule, AudioRecordBrick>
    {
        private readonly IDateTimeZoneProvider _dateTimeZoneProvider;
        private readonly IMvxNavigationService _navigationService;
        private AsyncCommand? openAudioRecorderCommand;
        private AsyncCommand? resetCommand;

        public AudioRecordBrickViewModel([NotNull] AudioRecordBrickModule brickModule,
            [NotNull] IDateTimeZoneProvider dateTimeZoneProvider, [NotNull] IMvxNavigationService navigationService) :
            base(brickModule)
        {
            if (brickModule == null)
            {
                throw new System.ArgumentNullException(nameof(brickModule));
            }

            if (dateTimeZoneProvider == null)
            {
                throw new System.ArgumentNullException(nameof(dateTimeZoneProvider));
            }

            if (navigationService == null)
            {
                throw new System.ArgumentNullException(nameof(navigationService));
            }

            _dateTimeZoneProvider = dateTimeZoneProvider;
            _navigationService = navigationService;

            // Only the two texts that depend on the duration or the recording are re-raised here.
            BrickModule.DurationChanged += () => { RaisePropertyChanged(() => InformationText); RaisePropertyChanged(() => HeaderText); };
        }

        /// <summary>
        /// A saved data field without a checksum does not count as a recording.
        /// </summary>
        public bool HasRecording => HasSavedFile && (BrickModule.DataField?.CheckSum != null);

        public string HeaderText => AppResources.AudioRecordBrick_HeaderText
            .FormatWith(BrickModule.Duration);

        /// <summary>
        /// With no data field the timestamp argument is null, and that null is what FormatWith
        /// receives.
        /// </summary>
        public string InformationText => AppResources.AudioRecordBrick_InformationText
            .FormatWith(BrickModule.DataField?.Timestamp.InZone(_dateTimeZoneProvider.LocalTimezone())
                .LocalDateTime);

        public AsyncCommand? OpenAudioRecorderCommand => openAudioRecorderCommand ?? (openAudioRecorderCommand =
            new AsyncCommand(OpenAudioRecorderAsync));

        public AsyncCommand? ResetCommand => resetCommand ?? (resetCommand = new AsyncCommand(ResetAsync));

        private Task OpenAudioRecorderAsync()
        {
            return _navigationService.Navigate<AudioRecorderViewModel, BrickModuleDescriptor>(
                BrickModule.ModuleDescriptor);
        }

        /// <summary>
        /// Unlike the inherited ResetBrickCommand, this raises change notifications for every
        /// property after the module reset finishes, so the texts and HasRecording update.
        /// </summary>
        private async Task ResetAsync()
        {
            await BrickModule.ResetBrickAsync();
            await RaiseAllPropertiesChanged();
        }
    }
}
