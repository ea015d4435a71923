/*
 * A data-field module that also returns its current value, with a covariant type.
 */
using GardeLor.App.Core.Model.BrickModules;

namespace GardeLor.App.Core.Model.Definition.Logic.Values
{
    public interface IValueRetriever<out TReturn> : IBrickModuleWithDataField
    {
        TReturn GetValue();
    }
}
