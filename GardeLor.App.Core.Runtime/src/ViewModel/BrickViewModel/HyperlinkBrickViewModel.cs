/*
 * Exposes a hyperlink brick's URL to the view, read from the brick definition on every access. A
 * null module is rejected with ArgumentNullException.
 */
using System;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Hyperlink")]
    public class HyperlinkBrickViewModel : AbstractBrickViewModel<HyperlinkBrickModule, HyperlinkBrick>
    {
        public HyperlinkBrickViewModel(HyperlinkBrickModule brickModule) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }

        public Uri Url => Brick.Url;
    }
}
