/*
 * Base detail view model for bricks that show an image. It derives a display header and a preview
 * file name from the loaded brick module. It lazily builds commands whose work subclasses supply
 * through OpenPhotoDrawingViewAsync and ResetAsync. Once the module is loaded, every bound
 * property is refreshed whenever a module that carries a data field reports a change.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public abstract class AbstractImageDetailViewModel<T> : AbstractBrickDetailViewModel<T>, IImageDetailViewModel
        where T : class, IBrickModuleWithPhotoView
    {
        private AsyncCommand? openPhotoDrawingViewCommand;
        private MvxAsyncCommand? resetBrickCommand;

        protected AbstractImageDetailViewModel(IMvxNavigationService navigationService, ISmapModuleCache smapModuleCache,
            ILogService logService, IUserDialogs userDialogs) : base(navigationService, logService, userDialogs,
            smapModuleCache) { }

        /// <summary>
        /// Only photo and sketch modules count as user images, and any other module type gives
        /// false.
        /// </summary>
        public bool IsUserImage => BrickModule is PhotoBrickModule or SketchBrickModule;

        public string? FilePath => BrickModule?.FilePath;

        public string BrickHeader => GetBrickHeader();
        /// <summary>
        /// The extension comes from whichever of the photo or sketch module types matches. For any
        /// other type the extension is null, and concatenating null adds nothing, so the name is
        /// just the header.
        /// </summary>
        public string FileNameForPreview => BrickHeader + ((BrickModule as PhotoBrickModule)?.FileExtension ??
                                                        (BrickModule as SketchBrickModule)?.FileExtension);

        public AsyncCommand? OpenPhotoDrawingViewCommand => openPhotoDrawingViewCommand
                                                            ?? (openPhotoDrawingViewCommand =
                                                                new AsyncCommand(OpenPhotoDrawingViewAsync));

        public MvxAsyncCommand? ResetBrickCommand => resetBrickCommand
                                                     ?? (resetBrickCommand = new MvxAsyncCommand(ResetAsync));
        protected abstract Task OpenPhotoDrawingViewAsync();

        protected abstract Task ResetAsync();

        [NotNull]
        private string GetBrickHeader()
        {
            var brickLabel = BrickModule?.Brick.Label;
            // An empty or whitespace label falls back to the caption of a static image module, or
            // to an empty string for any other module, so the header is never null.
            return brickLabel.IsNullOrWhiteSpace()
                ? (BrickModule as StaticImageBrickModule)?.Brick.Caption ?? String.Empty
                : brickLabel!;
        }

        protected override void BrickModuleLoaded()
        {
            if (BrickModule is IBrickModuleWithDataField brickModleWithDataField)
            {
                // Only modules with a data field raise this event, and each event triggers
                // RaiseAllPropertiesChangedWithoutWait so every binding re-reads its value.
                brickModleWithDataField.BrickModuleChanged += RaiseAllPropertiesChangedWithoutWait;   
            }
        }
    }
}
