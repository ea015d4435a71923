/*
 * Pairs a brick view model with its current visibility flag and a Reactive Extensions observable
 * of visibility change events, each delivered as an EventPattern.
 */
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using System;
using System.Reactive;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext
{
    public interface IBrickViewModelVisibilityContext
    {
        IBrickViewModel BrickViewModel { get; }
        bool IsVisible { get; }
        IObservable<EventPattern<object>> VisibilityChanges { get; }
    }
}
