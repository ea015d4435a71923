/*
 * Presents a fixed image brick in a brick list. It exposes the caption, alignment and file path,
 * and builds a display file name from the header or caption plus an extension chosen by the
 * image's MIME type. A command opens a photo detail view for the module, and it is enabled only
 * when the brick allows a detail view.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "StaticImage")]
    public class StaticImageBrickViewModel : AbstractBrickViewModel<StaticImageBrickModule, StaticImageBrick>
    {
        /// <summary>
        /// Last-resort title when both header and caption give nothing. For example, an image with
        /// no known content type is then named "picture.jpg".
        /// </summary>
        private const string FallbackImageTitle = "picture";
        private const string MimeTypePNG = "image/png";
        private const string MimeTypeJPG = "image/jpeg";
        private const string FileExtensionPNG = ".png";
        private const string FileExtensionJPG = ".jpg";

        private readonly IMvxNavigationService navigationService;
        private AsyncCommand openPhotoViewerCommand;
        
        public StaticImageBrickViewModel(
            StaticImageBrickModule brickModule,
            IMvxNavigationService navigationService
            ) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }
            
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            this.navigationService = navigationService;
        }

        public string Caption => Brick.Caption;
        
        public string FilePath => BrickModule.FilePath;

        /// <summary>
        /// ImageTitle tries the header first, then the caption, then the fallback, moving on
        /// whenever EmptyAsNull yields null. For example, no header, caption "Gate" and type
        /// image/png give "Gate.png".
        /// </summary>
        public string FileName => ImageTitle + FileExtension;
        
        public string ImageTitle => Header.EmptyAsNull() ?? Caption.EmptyAsNull() ?? FallbackImageTitle;

        private string FileExtension
        {
            get
            {
                // Only PNG gets its own extension. JPEG, any other type and a missing asset (null
                // content type) all fall to .jpg.
                switch (Brick.ImageAsset?.ContentType)
                {
                    case MimeTypePNG:
                        return FileExtensionPNG;
                    case MimeTypeJPG:
                        return FileExtensionJPG;
                    default:
                        return FileExtensionJPG;
                }
            }
        }

        public StaticImageBrick.HorizontalAlignmentEnum HorizontalAlignment => Brick.HorizontalAlignment;

        public bool HasSavedFile => Brick.ImageAsset != null;

        /// <summary>
        /// Text that is only whitespace counts as absent for both HasCaption and HasHeader.
        /// </summary>
        public bool HasCaption => !string.IsNullOrWhiteSpace(Brick.Caption);

        public bool HasHeader => !string.IsNullOrWhiteSpace(Header);

        /// <summary>
        /// Created once. The second delegate is the can-execute check, which reads the brick's
        /// DetailViewAvailable flag through IsDetailViewAvailable.
        /// </summary>
        public AsyncCommand OpenPhotoViewerCommand => 
            this.openPhotoViewerCommand ?? (openPhotoViewerCommand = new AsyncCommand(
                this.OpenPhotoViewerAsync,
                () => this.IsDetailViewAvailable)
            );

        /// <summary>
        /// The module descriptor identifies which module the detail view should show.
        /// </summary>
        private Task OpenPhotoViewerAsync()
        {
            return navigationService.Navigate<StaticImageDetailViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);
        }

        public bool IsDetailViewAvailable => this.Brick.DetailViewAvailable;
    }
}
