/*
 * Stores a rating as an integer data field and keeps each value set between 1 and the brick's
 * MaxRatingCount. Setting null clears the field. Setting the current value does nothing.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;

using Brick = GardeLor.App.Core.Model.Definition.RatingBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Rating")]
    public class RatingBrickModule : AbstractBrickModule<Brick, IntegerDataField>
    {
        public RatingBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
        }

        /// <summary>
        /// Reads the stored integer; it is null when no data field exists.
        /// </summary>
        public long? Value
        {
            get
            {
                return this.DataField?.Value;
            }

            set
            {
                if (value == null)
                {
                    // Null clears the rating by dropping the data field rather than storing an
                    // empty value.
                    this.DataField = null;
                }
                else
                {
                    // The equality check runs before clamping, so with Max 5 and a stored 5,
                    // setting 7 still builds a new field holding 5.
                    if (this.Value == value)
                    {
                        return;
                    }

                    // Clamps into range: with MaxRatingCount 5, setting 0 stores 1 and setting 9
                    // stores 5.
                    if (value < 1)
                    {
                        value = 1;
                    }

                    if (value > this.Brick.MaxRatingCount)
                    {
                        value = this.Brick.MaxRatingCount;
                    }

                    // Every change replaces the data field with a new one rather than updating the
                    // old one.
                    this.DataField = new IntegerDataField(this.BrickId)
                    {
                        Value = value.Value,
                    };
                }
            }
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new RatingBrickModuleValidator(this);
        }
    }
}
