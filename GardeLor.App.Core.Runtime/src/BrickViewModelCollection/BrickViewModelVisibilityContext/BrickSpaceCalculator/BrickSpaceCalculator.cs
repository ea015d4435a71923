/*
 * Sets the spacing of each spacer in an ordered list of visibility contexts by looking at its
 * neighbours. For every spacer, the entry directly before it and the first visible non-spacer
 * after it are passed to the configured brick combinations, and exactly one combination must match
 * to supply the BrickSpace. Spacers are handled in list order. A spacer's visibility depends on
 * the Space it has been given, so a spacer placed directly after another spacer sees that spacer's
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator
{
    [Service(typeof(IBrickSpaceCalculator), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class BrickSpaceCalculator : IBrickSpaceCalculator
    {
        private readonly IReadOnlyList<IBrickCombination> brickCombinations;

        public BrickSpaceCalculator(IBrickSpacing brickSpacing)
        {
            if (brickSpacing == null)
            {
                throw new ArgumentNullException("brickSpacing");
            }

            // Copies the combinations once, so every Calculate call scans the same fixed list.
            brickCombinations = brickSpacing.BrickCombinations.ToList();
        }

        #region IBrickSpaceCalculator

        public void Calculate(IEnumerable<IBrickViewModelVisibilityContext> brickVisibilityContexts)
        {
            if (brickVisibilityContexts == null)
            {
                throw new ArgumentNullException("brickVisibilityContexts");
            }

            // Materialises the input so IndexOf and repeated Skip scans work on one fixed list and
            // the source is enumerated only once.
            var visibilityContexts = brickVisibilityContexts.ToList();

            foreach (var spacer in visibilityContexts.OfType<SpacerBrickViewModelVisibilityContext>())
            {
                Calculate(spacer, visibilityContexts);
            }
        }

        #endregion

        private void Calculate(SpacerBrickViewModelVisibilityContext spacer,
            IList<IBrickViewModelVisibilityContext> brickVisibilityContexts)
        {
            var indexOfSpacer = brickVisibilityContexts.IndexOf(spacer);

            // When the spacer is first in the list, the index is -1 and ElementAtOrDefault returns
            // null, so the rule lookup gets a null first brick.
            var prevBrickContext = brickVisibilityContexts.ElementAtOrDefault(indexOfSpacer - 1);

            // Hidden bricks and other spacers are skipped, so the space is chosen against the next
            // brick that is actually shown. The result is null when no such brick follows.
            var nextBrickContext = brickVisibilityContexts.Skip(indexOfSpacer + 1)
                .FirstOrDefault(x => x is SpacerBrickViewModelVisibilityContext == false && x != null && x.IsVisible);

            spacer.Space = GetBrickSpace(prevBrickContext, nextBrickContext);
        }

        private BrickSpaceEnum GetBrickSpace(IBrickViewModelVisibilityContext prevBrickContext,
            IBrickViewModelVisibilityContext nextBrickContext)
        {
            // A previous entry that exists but is hidden gets no space at all. A missing previous
            // entry (null) does not count as inactive and goes on to the rule lookup.
            if (IsBrickInactive(prevBrickContext)) return BrickSpaceEnum.None;

            var firstBrickViewModel = prevBrickContext?.BrickViewModel;
            var secondBrickViewModel = nextBrickContext?.BrickViewModel;

            try
            {
                // Single needs exactly one matching combination. Both no match and several matches
                // throw, and the exception is rewrapped below with the two brick type names.
                return brickCombinations.Single(x => x.IsMatch(firstBrickViewModel, secondBrickViewModel)).BrickSpace;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    $"no brickSpace found for \"{firstBrickViewModel?.GetType().Name}\" -> \"{secondBrickViewModel?.GetType().Name}\"",
                    ex);
            }
        }

        /// <summary>
        /// The result is true only for an existing context whose IsVisible is false. For a null
        /// context isVisible is null, so the second condition makes the result false.
        /// </summary>
        private static bool IsBrickInactive(IBrickViewModelVisibilityContext brickContext)
        {
            var isVisible = brickContext?.IsVisible;
            return isVisible.GetValueOrDefault() == false && isVisible != null;
        }
    }
}
