/*
 * Presents a static text brick in a brick list, adding only the brick's text layout to what the
 * base class exposes; a null module throws ArgumentNullException.
 */
using System;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "StaticText")]
    public class TextBrickViewModel : AbstractBrickViewModel<StaticTextBrickModule, StaticTextBrick>
    {
        public TextBrickViewModel(
            StaticTextBrickModule brickModule
            ) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }
        }

        /// <summary>
        /// Read from the brick on every access rather than cached.
        /// </summary>
        public TextLayoutEnum Layout => Brick.TextLayout;
    }
}
