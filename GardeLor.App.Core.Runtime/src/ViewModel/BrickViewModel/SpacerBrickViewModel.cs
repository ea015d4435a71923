/*
 * Represents an empty gap between bricks in a list. The layout assigns a spacing category, and the
 * view reads the matching pixel size from SpaceInPx, which is marked as depending on BrickSpace.
 * Whether the spacer sits inside a visible group is fixed at construction.
 */
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext;
using BrickSpaceCalculator = GardeLor.App.Core.Runtime.BrickViewModelCollection.BrickViewModelVisibilityContext.BrickSpaceCalculator;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class SpacerBrickViewModel : MvxNotifyPropertyChanged, IBrickViewModel
    {
        private BrickSpaceCalculator.BrickSpaceEnum brickSpace;

        public SpacerBrickViewModel(bool isWithinVisibleGroup)
        {
            this.IsWithinVisibleGroup = isWithinVisibleGroup;
        }

        public BrickSpaceCalculator.BrickSpaceEnum BrickSpace
        {
            get => this.brickSpace;
            // SetProperty stores the value and raises change notification for BrickSpace only when
            // the new value differs from the old one.
            set => SetProperty(ref this.brickSpace, value);
        }

        [DependsOn(nameof(BrickSpace))]
        public float SpaceInPx
        {
            get
            {
                // Maps each category to a fixed size, for example Medium gives 8 and Huge gives
                // 40. Any value not listed yields 0, so the spacer then takes no space.
                switch (BrickSpace)
                {
                    case BrickSpaceCalculator.BrickSpaceEnum.Narrow:
                        return 4;
                    case BrickSpaceCalculator.BrickSpaceEnum.Medium:
                        return 8;
                    case BrickSpaceCalculator.BrickSpaceEnum.Extended:
                        return 16;
                    case BrickSpaceCalculator.BrickSpaceEnum.Wide:
                        return 24;
                    case BrickSpaceCalculator.BrickSpaceEnum.Huge:
                        return 40;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        public bool IsWithinVisibleGroup { get; }
    }
}
