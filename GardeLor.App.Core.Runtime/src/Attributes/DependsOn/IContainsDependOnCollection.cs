/*
 * Exposes a DependOnCollectionAdapter on a view model that raises property-change notifications.
 */
namespace GardeLor.App.Core.Runtime.Attributes.DependsOn
{
    using MvvmCross.ViewModels;

    public interface IContainsDependOnCollection : IMvxNotifyPropertyChanged
    {
        DependOnCollectionAdapter DependOnCollectionAdapter { get; }
    }
}
