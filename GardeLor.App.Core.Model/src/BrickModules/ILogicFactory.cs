/*
 * Builds logic for a target module: an activity rule, a nullable-boolean watcher for a condition,
 * or a typed watcher for a value. Each of these may come back null.
 */
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Definition.Logic;
using GardeLor.App.Core.Model.Definition.Logic.Values;

namespace GardeLor.App.Core.Model.BrickModules
{
    [PublicAPI]
    public interface ILogicFactory
    {
        [CanBeNull]
        BrickIsActiveRule CreateRule([NotNull] IBrickModule targetModule);

        [CanBeNull]
        IValueWatcher<bool?> CreateConditionWatcher([NotNull]ValueTypeBase condition,
            [NotNull] IModule targetModule);

        [CanBeNull]
        IValueWatcher<TReturn> CreateValueWatcher<TReturn>([NotNull]ValueTypeBase value,
            [NotNull] IModule targetModule);
    }
}
