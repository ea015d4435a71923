/*
 * Hooks into MvvmCross property-change notification. Each PropertyChanged raised by a view model
 * first updates its DependOnCollectionAdapter when it has one, and then goes to
 * DependsOnAttribute.RaiseDependencies. The Service attribute registers the class as the
 * IMvxInpcInterceptor implementation.
 */
using System;
using System.ComponentModel;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel
{
    [Service(typeof(IMvxInpcInterceptor), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class DependsOnInpcInterceptor : IMvxInpcInterceptor
    {
        public MvxInpcInterceptionResult Intercept(IMvxNotifyPropertyChanged sender,
            PropertyChangedEventArgs args)
        {
            if (sender is null)
                throw new ArgumentNullException(nameof(sender));

            if (args is null)
                throw new ArgumentNullException(nameof(args));

            if (sender is IContainsDependOnCollection dependOnCollectionContainer)
            {
                dependOnCollectionContainer.DependOnCollectionAdapter.UpdateIfNecessary(args.PropertyName);
            }

            DependsOnAttribute.RaiseDependencies(sender, args.PropertyName);

            // Returning RaisePropertyChanged means the original notification is still raised after
            // the dependency handling.
            return MvxInpcInterceptionResult.RaisePropertyChanged;
        }

        public MvxInpcInterceptionResult Intercept(IMvxNotifyPropertyChanged sender,
            PropertyChangingEventArgs args)
        {
            if (sender is null)
                throw new ArgumentNullException(nameof(sender));

            if (args is null)
                throw new ArgumentNullException(nameof(args));

            // Apart from the null checks, changing notifications pass through unchanged.
            return MvxInpcInterceptionResult.RaisePropertyChanging;
        }
    }
}
