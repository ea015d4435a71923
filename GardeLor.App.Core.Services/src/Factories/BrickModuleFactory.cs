/*
 * Builds brick modules from brick definitions by resolving them from the Autofac lifetime scope,
 * keyed by each brick's Type string, and then attaching an active rule from the logic factory.
 * CreateBrickModules maps bricks lazily through CreateBrickModule, so resolution happens only
 * while the returned sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared.IoC;
using ServiceAttribute = GardeLor.App.Core.Shared.IoC.ServiceAttribute;

namespace GardeLor.App.Core.Services.Factories
{
    [Service(typeof(IBrickModuleFactory), ServiceBehaviour.NewInstance)]
    public class BrickModuleFactory : IBrickModuleFactory
    {
        private readonly ILogicFactory logicFactory;
        private readonly ILifetimeScope lifetimeScope;

        public BrickModuleFactory(ILogicFactory logicFactory, ILifetimeScope lifetimeScope)
        {
            if (logicFactory == null) throw new ArgumentNullException(nameof(logicFactory));
            if (lifetimeScope == null) throw new ArgumentNullException(nameof(lifetimeScope));

            this.logicFactory = logicFactory;
            this.lifetimeScope = lifetimeScope;
        }

        public IEnumerable<IBrickModule> CreateBrickModules(IList<AbstractBrick> bricks, IContainerModule parent, IReadOnlyList<IDataField> dataFields)
        {
            if (bricks == null) throw new ArgumentNullException(nameof(bricks));
            if (parent == null) throw new ArgumentNullException(nameof(parent));

            // Select is deferred: the null checks run now, but each module is resolved only during
            // enumeration, and enumerating the result twice resolves every module again.
            return bricks.Select(brick => CreateBrickModule(brick, parent, dataFields));
        }

        public IBrickModule CreateBrickModule(AbstractBrick brick, IContainerModule parent, IReadOnlyList<IDataField> dataFields)
        {
            if (brick == null) throw new ArgumentNullException(nameof(brick));
            if (parent == null) throw new ArgumentNullException(nameof(parent));

            // A null list yields a null data field, and null entries are skipped; SingleOrDefault
            // throws if two fields share the brick's id.
            var dataField = dataFields?.SingleOrDefault(b => b != null && b.BrickId == brick.BrickId);

            // The brick is passed as a parameter of its runtime type, so a module constructor that
            // asks for a concrete brick subtype still matches; dataField may be null here.
            var brickModule = this.lifetimeScope.ResolveNamed<IBrickModule>(brick.Type,
                                                        new TypedParameter(brick.GetType(), brick),
                                                        new TypedParameter(typeof(IContainerModule), parent),
                                                        new TypedParameter(typeof(IDataField), dataField),
                                                        new TypedParameter(typeof(IReadOnlyList<IDataField>), dataFields));
            if (brickModule == null)
            {
                throw new InvalidOperationException($"Failed to create BrickModule of type {brick.Type}, brickId {brick.BrickId}.");


            }
            // The rule is created only after resolution because CreateRule needs the finished
            // module.
            brickModule.IsActiveRule = this.logicFactory.CreateRule(brickModule);
            return brickModule;
        }
    }
}
