/*
 * Presents a read-only attachment brick in a brick list. It takes the file path from the module,
 * and the file name, content type and icon from the brick's asset. A lazily created command opens
 * the file with the device's native viewer through the injected display service.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "StaticAttachment")]
    public class StaticAttachmentBrickViewModel : AbstractBrickViewModel<StaticAttachmentBrickModule, StaticAttachmentBrick>
    {
        private readonly INativeFileDisplayService nativeFileDisplayService;
        private AsyncCommand openAttachmentCommand;
        
        public StaticAttachmentBrickViewModel(
            StaticAttachmentBrickModule brickModule,
            INativeFileDisplayService nativeFileDisplayService
            ) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }

            if (nativeFileDisplayService == null)
            {
                throw new ArgumentNullException(nameof(nativeFileDisplayService));
            }
            
            this.nativeFileDisplayService = nativeFileDisplayService;
        }
        
        public string FilePath => BrickModule.FilePath;

        /// <summary>
        /// A null asset means no file is attached. The asset-based properties below then return
        /// null, or Unknown for the icon.
        /// </summary>
        public bool HasSavedFile => Brick.Asset != null;
        
        public string ContentType => Brick.Asset?.ContentType;

        public ContentTypeIconEnum ContentTypeIcon => Brick.Asset?.ContentTypeIcon ?? ContentTypeIconEnum.Unknown;

        public string FileName => Brick.Asset?.Description;
        
        /// <summary>
        /// Built on first access and cached, so every read returns the same command object.
        /// </summary>
        public AsyncCommand OpenAttachmentCommand => this.openAttachmentCommand ?? (this.openAttachmentCommand = new AsyncCommand(this.OpenAttachment));
        
        /// <summary>
        /// Passes the module's file path together with the asset, which is null when HasSavedFile
        /// is false.
        /// </summary>
        private Task OpenAttachment()
        {
            return nativeFileDisplayService.ShowFileOnDeviceAsync(FilePath, Brick.Asset);
        }
    }
}
