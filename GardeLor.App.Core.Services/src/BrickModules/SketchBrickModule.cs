using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross.Plugin.Messenger;
using NodaTime;

using Brick = GardeLor.App.Core.Model.Definition.SketchBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Sketch field; the drawing, made over the brick's optional background image asset, is
    /// stored as a PNG attachment of the record. Editing saves the whole drawing again.
    /// </summary>
    [Service(typeof(IBrickModule), "Sketch", ServiceBehaviour.NewInstance)]
    public class SketchBrickModule : AbstractFileBrickModule<Brick>, IBrickModuleWithPhotoView
    {
        private readonly ISmapAssetService smapAssetService;

        public SketchBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            IRecordAttachmentFileService recordAttachmentFileService,
            ISmapAssetService smapAssetService,
            IMvxMessenger messenger,
            IClock clock)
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

            this.smapAssetService = smapAssetService ?? throw new ArgumentNullException(nameof(smapAssetService));
        }

        public override string FileType => "image/png";

        public override string FileExtension => ".png";

        /// <summary>
        /// Path of the form's background image asset; null when the brick names none, and the
        /// sketch is then drawn on a blank pad.
        /// </summary>
        public string BackgroundImageFilePath => Brick.BackgroundImageAsset == null
            ? null
            : smapAssetService.GetAssetPath(SmapToken, Brick.BackgroundImageAsset);

        /// <summary>
        /// The drawing replaces the stored sketch; the previous file is deleted.
        /// </summary>
        /// <exception cref="ArgumentNullException">When imageStream is null.</exception>
        public Task SaveResultAsync(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException(nameof(imageStream));
            }

            return this.SaveFileFromStreamAsync(imageStream);
        }
    }
}
