using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Shows an image asset of the form; the file lies in the asset folder of the form version.
    /// </summary>
    [Service(typeof(IBrickModule), "StaticImage", ServiceBehaviour.NewInstance)]
    public class StaticImageBrickModule : AbstractBrickModule<StaticImageBrick>, IBrickModuleWithPhotoView
    {
        private readonly ISmapAssetService smapAssetService;

        public StaticImageBrickModule(StaticImageBrick brick, IContainerModule parent, ISmapAssetService smapAssetService)
            : base(brick, parent)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            this.smapAssetService = smapAssetService ?? throw new ArgumentNullException(nameof(smapAssetService));
        }

        /// <summary>
        /// Null when the brick names no image.
        /// </summary>
        public string FilePath => Brick.ImageAsset == null ? null : smapAssetService.GetAssetPath(SmapToken, Brick.ImageAsset);
    }
}
