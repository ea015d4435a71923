using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Module of the static text brick; it only shows its label in its text layout; it holds no data field.
    /// </summary>
    [Service(typeof(IBrickModule), "StaticText", ServiceBehaviour.NewInstance)]
    public class StaticTextBrickModule : AbstractBrickModule<StaticTextBrick>
    {
        public StaticTextBrickModule(StaticTextBrick brick, IContainerModule parent)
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
        }
    }
}
