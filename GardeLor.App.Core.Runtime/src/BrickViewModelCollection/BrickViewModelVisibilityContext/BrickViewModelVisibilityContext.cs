/*
 * Ties one view model to the brick module that governs its visibility and to every brick module
 * above it. A context counts as visible only while its module and all brick ancestors are visible.
 * VisibilityChanges reports activity changes on any of them, filtered to those that flip that
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext {

    public class BrickViewModelVisibilityContext : IBrickViewModelVisibilityContext {
        protected readonly IBrickModule brickModule;
        private readonly IReadOnlyCollection<IBrickModule> parentBrickModules;

        public BrickViewModelVisibilityContext(IBrickModule brickModule, IBrickViewModel brickViewModel) {
            if (brickModule == null) {
                throw new ArgumentNullException(nameof(brickModule));
            }
            if (brickViewModel == null) {
                throw new ArgumentNullException(nameof(brickViewModel));
            }
            this.brickModule = brickModule;
            BrickViewModel = brickViewModel;
            // Ancestors are collected once here, nearest first; a later change to the parent chain
            // is not seen.
            this.parentBrickModules = GetParentBrickModules(brickModule).ToList().AsReadOnly();
        }

        public IBrickViewModel BrickViewModel { get; }

        public virtual bool IsVisible => this.brickModule.IsVisible && this.parentBrickModules.All(x => x.IsVisible);

        public IObservable<System.Reactive.EventPattern<object>> VisibilityChanges =>
            Observable.Merge(this.parentBrickModules.Append(this.brickModule).Select(ObserveIsActiveChanges))
                      .DistinctUntilChanged(_ => this.IsVisible);

        private static IObservable<System.Reactive.EventPattern<object>> ObserveIsActiveChanges(IBrickModule bm) {
            return Observable.FromEventPattern(h => bm.IsActiveChanged += h, h => bm.IsActiveChanged -= h);
        }

        private static IEnumerable<IBrickModule> GetParentBrickModules(IModule? module) {
            while (module != null) {
                // Parents that are not brick modules are skipped, but the walk goes on past them
                // to the root.
                if (module.Parent is IBrickModule p) {
                    yield return p;
                }
                module = module.Parent;
            }
        }
    }
}
