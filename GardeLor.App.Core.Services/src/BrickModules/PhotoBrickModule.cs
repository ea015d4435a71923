/*
 * Connects a photo brick to the device picture chooser and to the file handling it inherits.
 * TakePictureAsync and ChoosePictureAsync both skip work while the chooser is busy. Each then
 * publishes a sub-page request, awaits a stream limited by the brick's MaxImageDimension, and
 * passes any non-null stream to the inherited file save. SaveAnnotatedPictureAsync sends a
 * drawn-over image through the inherited edit path instead. FileType and FileExtension start as
 * JPEG and are set back to JPEG on reset.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services.BrickWorker;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;
using MvvmCross.Plugin.Messenger;
using NodaTime;

using Brick = GardeLor.App.Core.Model.Definition.PhotoBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Photo")]
    public class PhotoBrickModule : AbstractFileBrickModule<Brick>, IBrickModuleWithPhotoView
    {
        /// <summary>
        /// Held from the constructor and used for both camera capture and picking a stored image.
        /// </summary>
        private readonly IPictureChooserService pictureChooserService;
        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Backs FileType; JPEG is assigned in the constructor and again in ResetBrickAsync.
        /// </summary>
        private string fileType;
        private string fileExtension;

        public PhotoBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            IPictureChooserService pictureChooserService,
            IRecordAttachmentFileService recordAttachmentFileService,
            IMvxMessenger messenger,
            IClock clock
        )
            : base(brick, dataField, parent, recordAttachmentFileService, messenger, clock)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (pictureChooserService == null)
            {
                throw new ArgumentNullException(nameof(pictureChooserService));
            }

            if (recordAttachmentFileService == null)
            {
                throw new ArgumentNullException(nameof(recordAttachmentFileService));
            }

            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            if (clock == null)
            {
                throw new ArgumentNullException(nameof(clock));
            }

            this.fileType = "image/jpeg";
            this.fileExtension = ".jpg";

            this.pictureChooserService = pictureChooserService;
            this.messenger = messenger;
        }

        public async Task TakePictureAsync()
        {
            // A second request while the chooser is still open returns at once, so no picker is
            // opened twice.
            if (this.pictureChooserService.IsBusy)
            {
                return;
            }

            this.messenger.Publish(new BrickSubPageRequestMessage(this, this.BrickId, false));

            // ConfigureAwait(true) resumes on the captured context, so the save below starts from
            // the caller's context.
            var resultStream = await this.pictureChooserService.TakePictureAsync(this.Brick.MaxImageDimension).ConfigureAwait(true);
            // A null stream is returned when no picture came back, so nothing is saved and the
            // stored file stays as it was.
            if (resultStream == null)
            {
                return;
            }

            await this.SaveFileFromStreamAsync(resultStream).ConfigureAwait(false);
        }

        public async Task ChoosePictureAsync()
        {
            // Picking from stored images is only offered when the brick definition allows it;
            // otherwise the call does nothing.
            if (!this.Brick.AllowStoredImages)
            {
                return;
            }

            if (this.pictureChooserService.IsBusy)
            {
                return;
            }

            this.messenger.Publish(new BrickSubPageRequestMessage(this, this.BrickId, false));

            var resultStream = await this.pictureChooserService.ChoosePictureAsync(this.Brick.MaxImageDimension).ConfigureAwait(true);
            if (resultStream == null)
            {
                return;
            }

            await this.SaveFileFromStreamAsync(resultStream).ConfigureAwait(false);
        }

        /// <exception cref="ArgumentNullException">When value is null.</exception>
        public Task SaveAnnotatedPictureAsync(Stream drawingResult)
        {
            if (drawingResult == null)
            {
                throw new ArgumentNullException(nameof(drawingResult));
            }

            // The annotated stream goes through the inherited edit path, not the new-file path
            // used by capture and choose.
            return this.EditFileAsync(drawingResult);
        }

        public override Task ResetBrickAsync()
        {
            // Both values are set back to their JPEG defaults before the base reset runs.
            this.fileType = "image/jpeg";
            this.fileExtension = ".jpg";
            return base.ResetBrickAsync();
        }

        public override string FileType => this.fileType;

        public override string FileExtension => this.fileExtension;

        /// <summary>
        /// Gives the path of the untouched original when the data field records one, otherwise the
        /// path of the current file.
        /// </summary>
        public string OriginalFilePath
        {
            get
            {
                // A null DataField also takes this branch, so GetFilePath is then called with
                // null.
                if (this.DataField?.OriginalFile == null)
                {
                    return this.GetFilePath(this.DataField);
                }
                else
                {
                    // The original's full path is built from the record's SmapToken, the record id
                    // and the original file's id.
                    return this.recordAttachmentFileService.GetAssetFileFullPath(
                        this.SmapToken,
                        this.DataRecordId,
                        this.DataField.OriginalFile.FileId);
                }
            }
        }
    }
}
