/*
 * Builds watchers that evaluate logic definitions against a module. CreateRule passes a brick's
 * IsActive condition through CreateConditionWatcher into CreateValueWatcher and wraps the result
 * in a BrickIsActiveRule. CreateValueWatcher first resolves a watcher registered in the lifetime
 * scope under the value's instance key. If resolution fails with DependencyResolutionException, it
 * falls back to the keyed factory index and casts the result to the requested type. Either way,
 * the watcher is initialised with the value and the module before it is returned.
 */
using System;
using Autofac;
using Autofac.Core;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Shared.IoC;
using Autofac.Features.Indexed;


namespace GardeLor.App.Core.Model.BrickModules
{
    /// <summary>
    /// NewInstance gives each consumer its own factory.
    /// </summary>
    [Service(typeof(ILogicFactory), ServiceBehaviour.NewInstance )]
    public class LogicFactory: ILogicFactory 
    {
        /// <summary>
        /// The factory returns an untyped IValueWatcher, so callers must cast to the IValueWatcher
        /// of their result type.
        /// </summary>
        public delegate IValueWatcher ValueWatcherFactory();


        readonly IIndex<string, ValueWatcherFactory> valueWatchers;
        readonly ILifetimeScope lifetimeScope;


        public LogicFactory([NotNull] IIndex<string, ValueWatcherFactory> valueWatchers, [NotNull] ILifetimeScope lifetimeScope)
        {
            if( valueWatchers == null ) throw new ArgumentNullException(nameof(valueWatchers));       
            if( lifetimeScope == null ) throw new ArgumentNullException(nameof(lifetimeScope));

            this.valueWatchers = valueWatchers;                 
            this.lifetimeScope = lifetimeScope;
        }


        public BrickIsActiveRule CreateRule( [NotNull] IBrickModule targetModule )
        {
            if( targetModule == null ) throw new ArgumentNullException(nameof(targetModule));

            var isActive = targetModule.Brick.IsActive;    

            // The method returns null when the brick has no IsActive property or that property has
            // no condition, so callers must handle a missing rule.
            if( isActive?.Condition == null ) 
                return null;

            var conditionWatcher = this.CreateConditionWatcher( isActive.Condition, targetModule );

            return new BrickIsActiveRule( isActive, conditionWatcher );
        }


        public IValueWatcher<bool?> CreateConditionWatcher(
                [NotNull] ValueTypeBase condition,
                [NotNull] IModule targetModule )
        {
            if( condition == null ) throw new ArgumentNullException(nameof(condition));
            if( targetModule == null ) throw new ArgumentNullException(nameof(targetModule));

            // A nullable bool lets a condition yield no value; BrickIsActiveRule reads null as
            // false.
            return this.CreateValueWatcher<bool?>( condition, targetModule );
        }


        public IValueWatcher<TReturn> CreateValueWatcher<TReturn>(
                [NotNull] ValueTypeBase value,
                [NotNull] IModule targetModule )
        {            
            if( value == null ) throw new ArgumentNullException(nameof(value));
            if( targetModule == null ) throw new ArgumentNullException(nameof(targetModule));

            IValueWatcher<TReturn> valueWatcher;

            try {
                valueWatcher = this.lifetimeScope.ResolveNamed<IValueWatcher<TReturn>>( value.GetInstanceKey());
            }
            catch( DependencyResolutionException ) {
                // The as cast yields null when the factory's watcher does not produce the
                // requested TReturn, and that null turns into the InvalidOperationException below.
                valueWatcher = this.valueWatchers[ value.GetInstanceKey()]() as IValueWatcher<TReturn>;

                if( valueWatcher == null )
                    throw new InvalidOperationException("Could not load ValueWatcher<" + typeof(TReturn).Name + "> for type " + value.GetInstanceKey());
            }

            // Init runs on both resolution paths, so every returned watcher is already bound to
            // its value and module.
            valueWatcher.Init( value, targetModule );
            return valueWatcher;
        }   
    }
}
