/*
 * Checks the text the module shows for a number brick and lazily yields at most two errors. Blank
 * text, unparsable text, NaN and infinity each end the check early. A finite number can fail both
 * the integer check and one range check. Because the iterator runs only when enumerated, the
 * module's current values are read on each pass, and only the constructor's null check runs at
 * once.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules.NumberBrick;
using GardeLor.App.Core.Services.ModuleValidationErrors;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Services.Validators
{
    public class NumberBrickModuleValidator : IModuleValidator
    {
        private readonly NumberBrickModule module;

        public NumberBrickModuleValidator(NumberBrickModule module)
        {
            this.module = module ?? throw new ArgumentNullException(nameof(module));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleValidationError> Validate()
        {
            // The shown text is checked, so a formula result is validated like typed input. Empty
            // text skips the number checks.
            var text = module.DisplayValue;
            if (text.IsNullOrWhiteSpace())
            {
                if (module.Brick.IsRequired)
                {
                    yield return new BrickValueRequiredError();
                }
                yield break;
            }

            // The text is parsed in the current culture's number format, so "1,5" and "1.5" can
            // give different results depending on the device locale.
            if (!double.TryParse(text, out var number) || double.IsNaN(number))
            {
                yield return new NotANumberError();
                yield break;
            }

            if (double.IsInfinity(number))
            {
                yield return new NumberIsInfinityError(double.IsNegativeInfinity(number));
                yield break;
            }

            // Truncating toward zero keeps whole numbers unchanged, so -2.5 becomes -2 and fails.
            // An integer brick with text "3.5" and a range of 0..3 yields this error and then
            // MaxExceeded.
            if (module.Brick.NumberType == NumberTypeEnum.Integer && Math.Truncate(number) != number)
            {
                yield return new NumberNotAnIntError();
            }

            // With only one border set, that border is passed twice; the message then names only
            // the border that was crossed.
            var rangeFrom = module.Brick.RangeFrom;
            var rangeTo = module.Brick.RangeTo;
            var isMinMaxRange = rangeFrom.HasValue && rangeTo.HasValue;
            // The maximum is tested first, so a number above RangeTo never reaches the minimum
            // test. With only RangeTo = 10 and 12 entered, isMinMaxRange is false and the error
            // carries 10 as both borders.
            if (rangeTo.HasValue && number > rangeTo.Value)
            {
                yield return new NumberNotInRangeError(NumberNotInRangeError.NumberRangeErrorEnum.MaxExceeded,
                    isMinMaxRange, rangeFrom ?? rangeTo.Value, rangeTo.Value);
            }
            else if (rangeFrom.HasValue && number < rangeFrom.Value)
            {
                yield return new NumberNotInRangeError(NumberNotInRangeError.NumberRangeErrorEnum.MinExceeded,
                    isMinMaxRange, rangeFrom.Value, rangeTo ?? rangeFrom.Value);
            }
        }
    }
}
