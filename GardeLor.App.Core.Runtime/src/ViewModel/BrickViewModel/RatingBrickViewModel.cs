/*
 * Binds a rating brick's value, description and maximum rating to the view, with the value stored
 * in the brick module. A rating of zero is stored as null, so HasValue is false both for zero and
 * when no rating was given.
 */
using System;
using MvvmCross.Commands;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Rating")]
    public class RatingBrickViewModel : AbstractBrickViewModel<RatingBrickModule, RatingBrick>
    {
        private MvxCommand resetRatingCommand;

        public RatingBrickViewModel(RatingBrickModule brickModule)
            : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }

        /// <summary>
        /// A null description becomes empty, so HasDescription needs no null check.
        /// </summary>
        public string Description => Brick.Description ?? string.Empty;

        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        public int MaxRatingCount => Brick.MaxRatingCount;

        public bool HasValue => Value.HasValue;

        public long? Value
        {
            get
            {
                return BrickModule.Value;
            }

            set
            {
                // Example: a control reporting 0 stars stores null, not 0.
                if (value.HasValue && value == 0)
                {
                    value = null;
                }

                BrickModule.Value = value;
            }
        }

        public MvxCommand ResetRatingCommand => resetRatingCommand ?? (resetRatingCommand = new MvxCommand(Reset));

        private void Reset()
        {
            // The reset goes through the Value setter, so the module receives null.
            Value = null;
        }
    }
}
