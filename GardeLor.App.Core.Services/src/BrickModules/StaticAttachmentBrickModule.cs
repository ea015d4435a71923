using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Offers a file asset of the form (for example a PDF) for display on the device.
    /// </summary>
    [Service(typeof(IBrickModule), "StaticAttachment", ServiceBehaviour.NewInstance)]
    public class StaticAttachmentBrickModule : AbstractBrickModule<StaticAttachmentBrick>
    {
        private readonly ISmapAssetService smapAssetService;

        public StaticAttachmentBrickModule(StaticAttachmentBrick brick, IContainerModule parent, ISmapAssetService smapAssetService)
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
        /// Null when the brick names no asset.
        /// </summary>
        public string FilePath => Brick.Asset == null ? null : smapAssetService.GetAssetPath(SmapToken, Brick.Asset);
    }
}
