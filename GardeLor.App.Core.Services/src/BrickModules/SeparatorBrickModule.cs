/*
 * Separator module: the constructor only checks its two arguments and passes them to the base, and
 * the class adds no members of its own.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Module of the separator line between bricks; it holds no data field.
    /// </summary>
    [Service(typeof(IBrickModule), "Separator", ServiceBehaviour.NewInstance)]
    public class SeparatorBrickModule : AbstractBrickModule<SeparatorBrick>
    {
        public SeparatorBrickModule(SeparatorBrick brick, IContainerModule parent)
            : base(brick, parent)
        {
            // The base constructor has already run with these values when the checks happen.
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
