/*
 * Exposes a separator brick's appearance as two flags for the view: IsLine and IsDashedLine. At
 * most one of them is true, and both are false for any other appearance value.
 */
using GardeLor.App.Core.Model;
using System;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), BrickModuleTypes.Separator, ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SeparatorBrickViewModel: AbstractBrickViewModel<SeparatorBrickModule, SeparatorBrick>
    {
        /// <summary>
        /// The null check runs after the base constructor has already received the module.
        /// </summary>
        public SeparatorBrickViewModel(SeparatorBrickModule brickModule) : base(brickModule)
        {
            if (brickModule is null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }

        public bool IsLine => Brick.Appearance == SeparatorBrick.AppearanceEnum.Line;

        public bool IsDashedLine => Brick.Appearance == SeparatorBrick.AppearanceEnum.DashedLine;
    }
}
