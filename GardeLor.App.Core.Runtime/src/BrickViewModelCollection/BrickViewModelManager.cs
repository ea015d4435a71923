/*
 * Keeps a UI-bound list of brick view models in step with the visibility of a fixed set of
 * visibility contexts. The constructor runs a first pass synchronously, so BrickViewModels is
 * already filled when it returns, and then subscribes to the merged visibility changes of all
 * contexts. Each later change reruns the same steps as Init. Space calculation runs on a pool
 * thread, then the collection update and single-section marking run on the main thread, and
 * lockObj keeps these passes from overlapping. BrickViewModels is a read-only view over the
 * internal collection, so outside code can watch it but not change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

using MvvmCross.Base;

using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared;

using static System.FormattableString;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection {
    public class BrickViewModelManager : IBrickViewModelManager {
        private readonly IReadOnlyCollection<BrickViewModelVisibilityContext.IBrickViewModelVisibilityContext> bricks;
        private readonly BrickViewModelVisibilityContext.BrickSpaceCalculator.IBrickSpaceCalculator brickSpaceCalculator;
        private readonly UpdateableObservableCollection<IBrickViewModel> brickViewModels;
        private readonly object lockObj;

        private readonly IMvxMainThreadAsyncDispatcher mainThreadDispatcher;
        private readonly IEnumerable<ISectionBrickViewModel> allSectionBrickViewModels;

        private IDisposable? brickVisibilityChangedSubscription;

        public BrickViewModelManager(IMvxMainThreadAsyncDispatcher mainThreadDispatcher,
            BrickViewModelVisibilityContext.BrickSpaceCalculator.IBrickSpaceCalculator brickSpaceCalculator,
            IEnumerable<BrickViewModelVisibilityContext.IBrickViewModelVisibilityContext> bricks,
            PlatformEnum platform) {
            if (mainThreadDispatcher == null) {
                throw new ArgumentNullException(nameof(mainThreadDispatcher));
            }
            if (brickSpaceCalculator == null) {
                throw new ArgumentNullException(nameof(brickSpaceCalculator));
            }
            if (bricks == null) {
                throw new ArgumentNullException(nameof(bricks));
            }

            lockObj = new object();

            this.mainThreadDispatcher = mainThreadDispatcher;
            this.brickSpaceCalculator = brickSpaceCalculator;
            // The iOS variant raises one change event per contiguous run of inserts or removals
            // instead of one per item.
            brickViewModels = platform == PlatformEnum.iOS
                ? new UpdateableObservableCollectionForIos<IBrickViewModel>()
                : new UpdateableObservableCollection<IBrickViewModel>();
            // Copied once so every later pass sees the same contexts in the same order; that order
            // becomes the order of the view models in the collection.
            this.bricks = bricks.ToList();
            // Deferred query over the copied list, evaluated again on each pass; it covers every
            // section view model, whether visible or not.
            this.allSectionBrickViewModels = this.bricks.Select(x => x.BrickViewModel).OfType<ISectionBrickViewModel>();
            this.BrickViewModels = new System.Collections.ObjectModel.ReadOnlyObservableCollection<IBrickViewModel>(brickViewModels);

            var brickVisibilityChanges = Observable.Merge(this.bricks.Select(x => x.VisibilityChanges));
            if (!Async.InTest) {
                // Throttle holds each change until 50 ms pass without another, so a burst of
                // changes causes one update; tests skip it so updates follow changes at once.
                brickVisibilityChanges = brickVisibilityChanges.Throttle(TimeSpan.FromMilliseconds(50));
            }
            // Init runs before the subscription starts, so the first state does not wait for any
            // change event.
            Init();
            brickVisibilityChangedSubscription = brickVisibilityChanges.Subscribe(_ => OnBrickVisibilityChanged());
        }

        private void Init() {
            brickSpaceCalculator.Calculate(this.bricks);
            UpdateViewModelCollection();
            DetermineSingleActiveSection();
        }

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<IBrickViewModel> BrickViewModels { get; }

        private void OnBrickVisibilityChanged() {
            Async.Run(UpdateAsync);
        }

        private async Task UpdateAsync() {
            // A second change waits here until the previous calculation and collection update have
            // both finished, so passes never interleave.
            using (await CriticalSection.CreateAsync(lockObj).ConfigureAwait(false)) {
                // The calculation runs off the main thread; the collection changes below are
                // dispatched to the main thread.
                await Task.Run(() => {
                    brickSpaceCalculator.Calculate(this.bricks);
                }).ConfigureAwait(false);
                await mainThreadDispatcher.ExecuteOnMainThreadAsync(() => {
                    UpdateViewModelCollection();
                    DetermineSingleActiveSection();
                }).ConfigureAwait(false);
            }
        }

        private void UpdateViewModelCollection() {
                // A lookup keeps source order within each key, and a key with no entries yields an
                // empty sequence, so with all bricks visible the exclude list is simply empty.
                var lookupBrickViewModelsByVisibility = this.bricks.ToLookup(x => x.IsVisible, x => x.BrickViewModel);
                var includeBrickViewModels = lookupBrickViewModelsByVisibility[true];
                var excludeBrickViewModels = lookupBrickViewModelsByVisibility[false];
                this.brickViewModels.Update(excludeBrickViewModels, includeBrickViewModels);
        }

        private void DetermineSingleActiveSection() {
            foreach (var sectionBrickViewModel in this.allSectionBrickViewModels) {
                sectionBrickViewModel.IsOnlySectionInSmap = false;
            }

            // Only section view models currently in the collection, that is the visible ones,
            // count. Example: with three sections and two hidden, the remaining one gets the flag;
            // with zero or two visible, all stay false.
            var activeSections = this.brickViewModels.OfType<ISectionBrickViewModel>().ToList();

            if (activeSections.Count == 1) {
                activeSections.Single().IsOnlySectionInSmap = true;
            }
        }
    }
}
