/*
 * Builds brick modules from brick definitions, attaches them under a parent container, and passes
 * along the existing data fields, either for a list of bricks or for a single brick.
 */
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Data;
using System.Collections.Generic;

namespace GardeLor.App.Core.Services.Factories
{
    public interface IBrickModuleFactory
    {
        IEnumerable<IBrickModule> CreateBrickModules(IList<AbstractBrick> bricks, IContainerModule parent, IReadOnlyList<IDataField> dataFields);
        IBrickModule CreateBrickModule(AbstractBrick brick, IContainerModule parent, IReadOnlyList<IDataField> dataFields);

    }
}
