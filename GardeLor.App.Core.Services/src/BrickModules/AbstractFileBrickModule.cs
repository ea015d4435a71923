/*
 * Brick modules that tie one form brick to its stored data field. The file-backed base writes a
 * stream through the attachment file service under a fresh id, builds a field that points at it,
 * deletes the file it replaces, and only then assigns DataField. The single-value base creates its
 * typed field on the first assignment. The audio module drives a shared audio service and ignores
 * any of its events that carry another module's identifier; the recording-stopped event fills in
 * the checksum and size. The checkbox falls back to the brick's initial state, and the data-record
 * module selects a value first and commits it on accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Base for bricks whose value is one stored file. Subclasses supply FileExtension and
    /// FileType, which name and type every field built here.
    /// </summary>
    public abstract class AbstractFileBrickModule<TBrick> : AbstractBrickModule<TBrick, SingleFileDataField>
        where TBrick : AbstractBrick
    {
        protected readonly IRecordAttachmentFileService recordAttachmentFileService;
        private readonly IMvxMessenger messenger;
        protected readonly IClock clock;

        protected AbstractFileBrickModule(TBrick brick,
            IDataField dataField,
            IContainerModule parent,
            IRecordAttachmentFileService recordAttachmentFileService,
            IMvxMessenger messenger,
            IClock clock) : base(brick, dataField, parent)
        {
            this.recordAttachmentFileService = recordAttachmentFileService;
            this.messenger = messenger;
            this.clock = clock;
        }

        /// <summary>
        /// Null while no field is set; otherwise the full path that GetFilePath builds.
        /// </summary>
        public string? FilePath => GetFilePath(DataField);

        [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull("df")]
        public string? GetFilePath(SingleFileDataField? df)
        {
            if (df != null)
            {
                return recordAttachmentFileService.GetAssetFileFullPath(SmapToken, DataRecordId, df.FileId);
            }

            return null;
        }

        public abstract string FileExtension { get; }
        public abstract string FileType { get; }

        /// <summary>
        /// Both ids are read before DataField is cleared because they can't be read afterwards.
        /// Example: an edited field with FileId A and OriginalFile B ends with DataField null and
        /// both A and B deleted.
        /// </summary>
        public virtual async Task ResetBrickAsync()
        {
            var fileId = DataField?.FileId;
            var originalFileId = DataField?.OriginalFile?.FileId;

            DataField = null;

            if (fileId.HasValue)
            {
                await recordAttachmentFileService.DeleteAssetFileAsync(SmapToken, DataRecordId, fileId.Value).ConfigureAwait(false);
            }

            if (originalFileId.HasValue)
            {
                await recordAttachmentFileService.DeleteAssetFileAsync(SmapToken, DataRecordId, originalFileId.Value).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// ConfigureAwait(true) makes the code resume on the captured context before the
        /// BrickSubPageRequestMessage for this module is published.
        /// </summary>
        public async Task SaveFileFromStreamAsync(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            await SetNewFileAsync(stream).ConfigureAwait(true);

            messenger.Publish(new BrickSubPageRequestMessage(this, BrickId, true));
        }


        /// <summary>
        /// Replaces the current file but keeps OriginalFile, so an edit chain keeps its original
        /// through a replacement. The old FileId is passed to SaveFile, which deletes it once the
        /// new file is written.
        /// </summary>
        protected async Task SetNewFileAsync(Stream stream)
        {
            var fileId = DataField?.FileId;
            var originalFile = DataField?.OriginalFile;

            var sf = await SaveFile(stream, fileId, originalFile).ConfigureAwait(false);

            DataField = sf;
        }

        /// <summary>
        /// Needs an existing field. On the first edit the current field becomes the original and
        /// its file is kept. On later edits the previous edited file is deleted and the original
        /// stays. Example: field A with no original is edited into C with OriginalFile A, and
        /// nothing is deleted; editing C gives D with original A, and C's file is deleted.
        /// </summary>
        protected async Task EditFileAsync(Stream stream)
        {
            var fileId = EnsureNotNull.For(() => DataField);

            Guid? fileIdToDelete = fileId.FileId;
            var originalFileToUse = fileId.OriginalFile;

            if (originalFileToUse == null)
            {
                originalFileToUse = fileId;
                fileIdToDelete = null;
            }

            var sf = await SaveFile(stream, fileIdToDelete, originalFileToUse).ConfigureAwait(false);

            DataField = sf;
        }

        /// <summary>
        /// The new file is saved under a new Guid, and SaveAsync returns its checksum. If SaveAsync
        /// throws, the delete below is never reached, so the old file stays. Size comes from
        /// stream.Length cast to int, so the stream must report its length.
        /// </summary>
        private async Task<SingleFileDataField> SaveFile(Stream stream, Guid? oldFileId, SingleFileDataField? originalFile = null)
        {
            var newFileId = Guid.NewGuid();

            var checksum = await recordAttachmentFileService.SaveAsync(SmapToken, DataRecordId, newFileId, stream).ConfigureAwait(true);

            var fileDataField = new SingleFileDataField(BrickId)
            {
                FileName = GenerateFilename(FileExtension),
                ContentType = FileType,
                Timestamp = clock.Now(),
                Size = (int) stream.Length,
                FileId = newFileId,
                CheckSum = checksum,
                OriginalFile = originalFile
            };
            if (oldFileId.HasValue)
            {
                await recordAttachmentFileService.DeleteAssetFileAsync(SmapToken, DataRecordId, oldFileId.Value).ConfigureAwait(false);
            }

            return fileDataField;
        }

        /// <summary>
        /// The name is the BrickId, an underscore, and the clock's current time in the pattern
        /// yyyy_MM_dd_HH_mm_ss, followed by the extension (".m4a" for audio).
        /// </summary>
        protected string GenerateFilename(string fileExt) => $"{BrickId}_{clock.Now():yyyy_MM_dd_HH_mm_ss}{fileExt}";
    }


    /// <summary>
    /// Exposes the field's single value as Value. Clearing is done by setting DataField to null,
    /// not through Value.
    /// </summary>
    public abstract class AbstractSingleValueBrickModule<TBrick, TField, TValue> : AbstractBrickModule<TBrick, TField>,
        ISingleValueBrickModules<TValue>
        where TBrick : AbstractBrick
        where TField : class, IDataField, ISingleValueField<TValue>
    {
        protected AbstractSingleValueBrickModule(TBrick brick, IDataField? dataField, IContainerModule parent) : base(brick, dataField, parent)
        {
        }

        /// <summary>
        /// The getter returns default when no field exists. The setter rejects null. An equal value
        /// returns early and leaves DataField untouched. Otherwise it creates a TField through
        /// reflection with BrickId as the only constructor argument, so every TField needs such a
        /// constructor. It then assigns DataField even when it reused the existing instance.
        /// </summary>
        public virtual TValue? Value
        {
            get
            {
                if (DataField != null)
                {
                    return DataField.Value;
                }

                return default;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "value can not be null. For Value-Reset please clear datafield.");
                }

                if (EqualityComparer<TValue>.Default.Equals(Value, value))
                {
                    return;
                }

                var df = DataField ?? (TField) Activator.CreateInstance(typeof(TField), BrickId)!;

                df.Value = value;

                DataField = df;
            }
        }
    }

    /// <summary>
    /// Records and plays one audio file per brick. The audio service is shared, so every handler
    /// compares the event's identifier with GetBrickAndIterationIdentifier before acting.
    /// </summary>
    [Service(typeof(IBrickModule), "AudioRecord", ServiceBehaviour.NewInstance)]
    public sealed class AudioRecordBrickModule : AbstractFileBrickModule<AudioRecordBrick>, IDisposable
    {
        /// <summary>
        /// A single slot, so only one RecordAudioAsync can create a field at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphore;

        private readonly GardeLor.App.Core.Services.NativeDeviceServices.IAudioService audioService;
        private readonly Acr.UserDialogs.IUserDialogs userDialogs;
        private readonly Shared.Logging.ILogService logService;

        public AudioRecordBrickModule(AudioRecordBrick brick,
            IDataField dataField,
            IContainerModule parent,
            IRecordAttachmentFileService recordAttachmentFileService,
            GardeLor.App.Core.Services.NativeDeviceServices.IAudioService audioService,
            Acr.UserDialogs.IUserDialogs userDialogs,
            Shared.Logging.ILogService logService,
            IMvxMessenger messenger,
            IClock clock
        ) : base(brick, dataField, parent, recordAttachmentFileService, messenger, clock)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (recordAttachmentFileService == null)
            {
                throw new ArgumentNullException(nameof(recordAttachmentFileService));
            }

            if (audioService == null)
            {
                throw new ArgumentNullException(nameof(audioService));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            if (clock == null)
            {
                throw new ArgumentNullException(nameof(clock));
            }

            semaphore = new SemaphoreSlim(1, 1);

            this.audioService = audioService;
            this.userDialogs = userDialogs;
            this.logService = logService;

            // Taken from the brick's MaxDurationInSeconds and passed as the limit to each
            // recording.
            MaximumDuration = Duration.FromSeconds(brick.MaxDurationInSeconds);

            // These subscriptions keep this module reachable from the audio service until Dispose
            // removes them.
            this.audioService.PlayingStateUpdated += AudioServiceOnPlayingStateUpdated;
            this.audioService.RecordingStateUpdated += AudioServiceOnRecordingStateUpdated;
            this.audioService.AudioDurationUpdated += AudioServiceOnAudioDurationUpdated;
            this.audioService.AudioPositionUpdated += AudioServiceOnAudioPositionUpdated;

            // Runs last, after the subscriptions and fields are set, because it may already call
            // the audio service.
            LoadDataField();
        }

        public override string FileExtension => ".m4a";
        public override string FileType => "audio/mp4";

        /// <summary>
        /// Does nothing while there is no field; otherwise it points the audio service at this
        /// module's file.
        /// </summary>
        public void SetCurrentAudioServiceContext()
        {
            var path = GetFilePath(DataField);
            if (path != null)
            {
                audioService.SetCurrentRecordContext(GetBrickAndIterationIdentifier(), path);
            }
        }

        public void SetCurrentAudioServiceContext(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            audioService.SetCurrentRecordContext(GetBrickAndIterationIdentifier(), filePath);
        }

        /// <summary>
        /// Releases the file in the audio service and zeroes the local state, then deletes the
        /// stored files through the base reset.
        /// </summary>
        public override Task ResetBrickAsync()
        {
            audioService.ReleaseFile();
            CurrentPosition = Duration.Zero;
            Duration = Duration.Zero;
            IsRecording = false;
            IsPlaying = false;

            return base.ResetBrickAsync();
        }


        public Duration MaximumDuration { get; }
        public Duration CurrentPosition { get; set; }
        public Duration Duration { get; set; }
        public bool IsPlaying { get; private set; }
        public bool IsRecording { get; private set; }

        public event Action? PlayerPositionChanged;
        public event Action? DurationChanged;

        /// <summary>
        /// Acts only while playing, not recording, with a field present. Exceptions are logged and
        /// shown as an alert, not rethrown.
        /// </summary>
        public async Task PausePlayAudioAsync()
        {
            try
            {
                if (audioService.IsPlaying == false || audioService.IsRecording == true || DataField == null)
                {
                    return;
                }

                await audioService.PausePlayingAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandlePlayerException(ex);
            }
        }


        /// <summary>
        /// The context is set again before playing because the shared service may still point at
        /// another module's file.
        /// </summary>
        public async Task PlayAudioAsync()
        {
            try
            {
                if (audioService.IsPlaying == true || audioService.IsRecording == true || DataField == null)
                {
                    return;
                }

                SetCurrentAudioServiceContext(GetFilePath(DataField));

                await audioService.PlayAudioAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandlePlayerException(ex);
            }
        }


        /// <summary>
        /// A double-checked guard. The first check skips the semaphore, and the second, inside it,
        /// stops two waiting calls from both creating a field.
        /// </summary>
        public async Task RecordAudioAsync()
        {
            if (DataField != null)
            {
                return;
            }

            await semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                if (DataField != null)
                {
                    return;
                }

                // The placeholder has no checksum or size yet. Those are filled in when the
                // recording-stopped event reaches AudioServiceOnRecordingStateUpdatedAsync.
                DataField = new SingleFileDataField(BrickId)
                {
                    FileName = GenerateFilename(FileExtension),
                    ContentType = FileType,
                    FileId = Guid.NewGuid(),
                    Timestamp = clock.Now()
                };

                var filePath = GetFilePath(DataField);

                // The folder must exist before the service writes to the path.
                recordAttachmentFileService.EnsureFolder(filePath);
                SetCurrentAudioServiceContext(filePath);
                await audioService.RecordAudioAsAacAsync(MaximumDuration).ConfigureAwait(false);

                // IsRecording is set only by the recording-state handler. If it is still false
                // when the call returns, the placeholder field is dropped.
                if (IsRecording == false)
                {
                    DataField = null;
                }
            }
            catch (Exception ex)
            {
                // Same cleanup on failure, so a failed start leaves no field without a file.
                if (IsRecording == false)
                {
                    DataField = null;
                }

                HandleRecorderException(ex);
            }
            finally
            {
                semaphore.Release();
            }
        }


        /// <summary>
        /// Ignored while recording or when no field exists.
        /// </summary>
        public void SeekPositionInAudio(Duration duration)
        {
            try
            {
                if (audioService.IsRecording == true || DataField == null)
                {
                    return;
                }

                audioService.SeekInRecordingAsync(duration);
            }
            catch (Exception ex)
            {
                HandlePlayerException(ex);
            }
        }

        public async Task StopPlayAudioAsync()
        {
            try
            {
                if (audioService.IsRecording == true || DataField == null)
                {
                    return;
                }

                await audioService.StopPlayingAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandlePlayerException(ex);
            }
        }


        /// <summary>
        /// Acts only while recording and not playing, with a field present.
        /// </summary>
        public async Task StopRecordAudioAsync()
        {
            try
            {
                if (audioService.IsPlaying == true || audioService.IsRecording == false || DataField == null)
                {
                    return;
                }

                await audioService.StopRecordingAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleRecorderException(ex);
            }
        }

        /// <summary>
        /// Resets the local audio state when the field is cleared, without deleting any file.
        /// </summary>
        protected override void DataFieldCleared()
        {
            Duration = Duration.Zero;
            audioService.ReleaseFile();
            CurrentPosition = Duration.Zero;
            IsRecording = false;
            IsPlaying = false;
        }

        /// <summary>
        /// A stored field without a checksum is a recording that never finished. The base reset,
        /// not the override, clears it and deletes its files; it is passed to Async.Run because a
        /// constructor can't await. Otherwise the stored duration is restored.
        /// </summary>
        private void LoadDataField()
        {
            if (DataField == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(DataField.CheckSum))
            {
                Async.Run(base.ResetBrickAsync());
            }
            else
            {
                SetCurrentAudioServiceContext(GetFilePath(DataField));

                if (DataField.AudioRecordingDuration != null)
                {
                    Duration = DataField.AudioRecordingDuration.Value;
                }
            }
        }


        /// <summary>
        /// Besides updating the module, the duration is written into the field so it is kept with
        /// the data.
        /// </summary>
        private void AudioServiceOnAudioDurationUpdated(object sender, GardeLor.App.Core.Services.NativeDeviceServices.DurationForBrick durationForBrick)
        {
            if (durationForBrick.BrickAndIterationId != GetBrickAndIterationIdentifier())
            {
                return;
            }

            Duration = durationForBrick.Duration;
            OnDurationChanged();

            if (DataField != null)
            {
                DataField.AudioRecordingDuration = durationForBrick.Duration;
            }
        }

        /// <summary>
        /// Inside an iteration the identifier is this BrickId, the parent brick's id and the
        /// iteration id in "N" format (32 hex digits, no hyphens). The same brick in two iterations
        /// therefore gets distinct identifiers. When the parent is not a BrickModuleDescriptor, its
        /// id is null and adds nothing to the string.
        /// </summary>
        private string GetBrickAndIterationIdentifier()
        {
            if (ModuleDescriptor.Parent is Model.BrickModules.ModuleDescriptor.IterationModuleDescriptor iteration)
            {
                var brickId = (iteration.Parent as Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor)?.BrickId;
                var iterationId = iteration.IterationId.ToString("N");
                return $"{this.BrickId}{brickId}{iterationId}";
            }

            var brickIdDefault = (this.ModuleDescriptor.Parent as Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor)?.BrickId;
            return $"{this.BrickId}{brickIdDefault}";
        }

        /// <summary>
        /// Updates CurrentPosition only for this module's identifier and raises
        /// PlayerPositionChanged.
        /// </summary>
        private void AudioServiceOnAudioPositionUpdated(object sender, GardeLor.App.Core.Services.NativeDeviceServices.DurationForBrick durationForBrick)
        {
            if (durationForBrick.BrickAndIterationId != GetBrickAndIterationIdentifier())
            {
                return;
            }

            CurrentPosition = durationForBrick.Duration;
            OnPlayerPositionChanged();
        }

        /// <summary>
        /// Copies the service's playing flag, because IsPlaying has a private setter and is set
        /// only here and by the resets.
        /// </summary>
        private void AudioServiceOnPlayingStateUpdated(object? sender, string brickId)
        {
            if (brickId != GetBrickAndIterationIdentifier())
            {
                return;
            }

            IsPlaying = audioService.IsPlaying;
            OnBrickModuleChanged();
        }

        /// <summary>
        /// Event handlers can't be awaited, so the async work is handed to Async.Run.
        /// </summary>
        private void AudioServiceOnRecordingStateUpdated(object? sender, string brickId)
        {
            Async.Run(AudioServiceOnRecordingStateUpdatedAsync(brickId));
        }

        /// <summary>
        /// While recording, or with no field, it only notifies. An aborted recording goes through
        /// the full reset, which deletes the file. Otherwise it finalizes the checksum and size. An
        /// empty checksum or zero size is logged and thrown as InvalidOperationException. Only
        /// NullReferenceException is caught here, so in those two cases OnDataFieldChanged is not
        /// raised.
        /// </summary>
        private async Task AudioServiceOnRecordingStateUpdatedAsync(string brickId)
        {
            if (brickId != GetBrickAndIterationIdentifier())
            {
                return;
            }

            IsRecording = audioService.IsRecording;

            if (audioService.IsRecording == true || DataField == null)
            {
                OnBrickModuleChanged();
                return;
            }

            if (audioService.IsRecordingAborted)
            {
                await ResetBrickAsync().ConfigureAwait(false);
                return;
            }

            try
            {
                var fileChecksum = await recordAttachmentFileService.GetChecksumOfAssetFileAsync(SmapToken, DataRecordId, DataField.FileId)
                                                                    .ConfigureAwait(false);
                if (string.IsNullOrEmpty(fileChecksum))
                {
                    var invalidOperationException = new System.InvalidOperationException("invalid checksum");

                    logService.Error(invalidOperationException);
                    throw invalidOperationException;
                }

                DataField.CheckSum = fileChecksum;

                int fileSize = (int) recordAttachmentFileService.GetFileSize(GetFilePath(DataField));

                if (fileSize == 0)
                {
                    var invalidOperationException = new System.InvalidOperationException("invalid filesize");

                    logService.Error(invalidOperationException);
                    throw invalidOperationException;
                }
                DataField.Size = fileSize;
            }
            catch (NullReferenceException ex)
            {
                logService.Error(ex);
            }

            OnDataFieldChanged();
        }

        /// <summary>
        /// Logs the error, then shows the localized player alert. HandleRecorderException does the
        /// same with the recorder texts.
        /// </summary>
        private void HandlePlayerException(Exception ex)
        {
            logService.Error(ex);

            userDialogs.Alert(Shared.Localization.AppResources.Dialog_Brick_AudioRecord_PlayerError_Text,
                Shared.Localization.AppResources.Dialog_Brick_AudioRecord_PlayerError_Title,
                Shared.Localization.AppResources.Dialog_Brick_AudioRecord_PlayerError_Button_Ok);
        }

        private void HandleRecorderException(Exception ex)
        {
            logService.Error(ex);

            userDialogs.Alert(Shared.Localization.AppResources.Dialog_Brick_AudioRecord_RecorderError_Text,
                Shared.Localization.AppResources.Dialog_Brick_AudioRecord_RecorderError_Title,
                Shared.Localization.AppResources.Dialog_Brick_AudioRecord_RecorderError_Button_Ok);
        }

        private void OnPlayerPositionChanged()
        {
            PlayerPositionChanged?.Invoke();
        }

        private void OnDurationChanged()
        {
            DurationChanged?.Invoke();
        }

        /// <summary>
        /// Unsubscribes from the shared audio service and disposes the semaphore, so
        /// RecordAudioAsync must not be called afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                audioService.PlayingStateUpdated -= AudioServiceOnPlayingStateUpdated;
                audioService.RecordingStateUpdated -= AudioServiceOnRecordingStateUpdated;
                audioService.AudioDurationUpdated -= AudioServiceOnAudioDurationUpdated;
                audioService.AudioPositionUpdated -= AudioServiceOnAudioPositionUpdated;
                semaphore.Dispose();
            }
        }
    }

    /// <summary>
    /// DataField is never null here. With no stored field, a cached field set to Brick.InitialState
    /// is returned.
    /// </summary>
    [Service(typeof(IBrickModule), "Checkbox", ServiceBehaviour.NewInstance)]
    public class CheckboxBrickModule : AbstractSingleValueBrickModule<CheckboxBrick, BooleanDataField, bool>,
        IValueRetriever<bool?>
    {
        private BooleanDataField? initialDataField;

        public CheckboxBrickModule(CheckboxBrick brick, IDataField? dataField, IContainerModule parent) : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
        }

        public override BooleanDataField DataField => base.DataField ?? InitialDataField;

        /// <summary>
        /// Created once, then reset to Brick.InitialState on every read. Example: with InitialState
        /// true and no stored field, setting Value to true returns early and stores nothing.
        /// Setting it to false changes this instance and stores it as the field.
        /// </summary>
        private BooleanDataField InitialDataField
        {
            get
            {
                if (initialDataField == null)
                {
                    initialDataField = new BooleanDataField(BrickId);
                }

                if (initialDataField.Value != Brick.InitialState)
                {
                    initialDataField.Value = Brick.InitialState;
                }

                return initialDataField;
            }
        }

        /// <summary>
        /// Never returns null, because DataField always falls back to the initial field.
        /// </summary>
        bool? IValueRetriever<bool?>.GetValue()
        {
            return Value;
        }
    }

    /// <summary>
    /// Uses two steps. SelectedComplexObject holds a pending choice, and IsSelectMode is true while
    /// it is set. CurrentComplexObject prefers the pending choice over the stored value.
    /// </summary>
    [Service(typeof(IBrickModule), "DataRecordSelect", ServiceBehaviour.NewInstance)]
    public class DataSetBrickModule : AbstractBrickModule<DataSetBrick, ObjectDataField>
    {
        private IValueWatcher<string>? valueWatcher;

        public DataSetBrickModule(DataSetBrick brick, IDataField? dataField, IContainerModule parent, ILogicFactory logicFactory) : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (logicFactory == null)
            {
                throw new ArgumentNullException(nameof(logicFactory));
            }

            ActivateSearchValueCalculation(logicFactory);
        }

        public bool IsSelectMode => SelectedComplexObject != null;

        public Model.Data.ComplexObject? SelectedComplexObject { get; set; }

        public Model.Data.ComplexObject? CurrentComplexObject => SelectedComplexObject ?? DataField?.Value;

        /// <summary>
        /// Commits the pending choice into a new field and leaves select mode. With nothing
        /// selected, it stores a field whose Value is null.
        /// </summary>
        public void AcceptSelected()
        {
            var currentComplexObject = SelectedComplexObject;
            SelectedComplexObject = null;

            DataField = new ObjectDataField(BrickId)
            {
                Value = currentComplexObject
            };
        }

        /// <summary>
        /// Clears the stored field only, and leaves any pending selection in place.
        /// </summary>
        public void Reset()
        {
            DataField = null;
        }

        /// <summary>
        /// Null when the brick has no search formula.
        /// </summary>
        public string CalculatedSearchValue => valueWatcher?.Value;

        protected override Validators.IModuleValidator CreateNewValidator()
        {
            return new Validators.DataSetBrickModuleValidator(this);
        }

        /// <summary>
        /// The watcher is created only when SearchValueSource has a ValueFormula, with this module
        /// passed to CreateValueWatcher.
        /// </summary>
        private void ActivateSearchValueCalculation(ILogicFactory logicFactory)
        {
            var valueRetriever = Brick.SearchValueSource?.ValueFormula;
            if (valueRetriever == null)
            {
                return;
            }

            valueWatcher = logicFactory.CreateValueWatcher<string>(valueRetriever, this);
        }
    }
}
