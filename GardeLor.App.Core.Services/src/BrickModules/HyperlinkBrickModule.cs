/*
 * Wraps a hyperlink brick in a module that holds no data field, value or validator of its own.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Validators;
using System;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Hyperlink", ServiceBehaviour.NewInstance)]
    public class HyperlinkBrickModule : AbstractBrickModule<HyperlinkBrick>
    {
        public HyperlinkBrickModule(HyperlinkBrick brick, IContainerModule parent)
            : base(brick, parent)
        {
            // Both arguments are checked only after the base constructor has already run.
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
        }
    }
}
