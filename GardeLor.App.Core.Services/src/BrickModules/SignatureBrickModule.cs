using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross.Plugin.Messenger;
using NodaTime;

using Brick = GardeLor.App.Core.Model.Definition.SignatureBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Signature field; the drawing pad hands over a PNG, which is stored as the record's
    /// attachment and replaces any earlier signature.
    /// </summary>
    [Service(typeof(IBrickModule), "Signature", ServiceBehaviour.NewInstance)]
    public class SignatureBrickModule : AbstractFileBrickModule<Brick>, IBrickModuleWithPhotoView
    {
        public SignatureBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            IRecordAttachmentFileService recordAttachmentFileService,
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
        }

        public override string FileType => "image/png";

        public override string FileExtension => ".png";

        /// <summary>
        /// A new signature is stored as a new file; the previous one is deleted, so no original is
        /// kept.
        /// </summary>
        /// <exception cref="ArgumentNullException">When result is null.</exception>
        public Task SaveResult(Stream result)
        {
            if (result == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            return this.SaveFileFromStreamAsync(result);
        }
    }
}
