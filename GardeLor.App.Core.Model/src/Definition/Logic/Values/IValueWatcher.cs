/*
 * A watcher is set up through Init with a value definition and a target module. It then exposes a
 * typed Value and raises ValueChanged.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public interface IValueWatcher
    {
        void Init(ValueTypeBase valueType, IModule targetModule);
    }

    public interface IValueWatcher<out TReturn> : IValueWatcher
    {
        TReturn Value { get; }

        event Action ValueChanged;
    }
}
