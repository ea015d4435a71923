/*
 * Visibility context that creates and wraps its own spacer brick view model. The space calculator
 * writes Space, and Space reads and writes BrickSpace on the wrapped view model. The context
 * counts as visible whenever that space is anything other than None.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext
{
    public class SpacerBrickViewModelVisibilityContext : IBrickViewModelVisibilityContext
    {
        private readonly ViewModel.BrickViewModel.SpacerBrickViewModel spacerBrickViewModel;

        /// <summary>
        /// The flag is only passed on to the new SpacerBrickViewModel; this context does not use it
        /// anywhere else.
        /// </summary>
        public SpacerBrickViewModelVisibilityContext(bool isWithinVisibleGroup = false)
        {
            spacerBrickViewModel = new ViewModel.BrickViewModel.SpacerBrickViewModel(isWithinVisibleGroup);
        }

        public BrickSpaceEnum Space
        {
            get => spacerBrickViewModel.BrickSpace;
            set => spacerBrickViewModel.BrickSpace = value;
        }

        public bool IsVisible => Space != BrickSpaceEnum.None;

        /// <summary>
        /// This stream emits nothing, so changes to Space are not announced here.
        /// </summary>
        public IObservable<EventPattern<object>> VisibilityChanges => Observable.Empty<EventPattern<object>>();
        public ViewModel.BrickViewModel.IBrickViewModel BrickViewModel => spacerBrickViewModel;
    }
}
