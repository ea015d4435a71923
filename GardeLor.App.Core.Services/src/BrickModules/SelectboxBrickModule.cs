/*
 * Stores one choice out of a fixed list of distinct select items in a string data field. Setting
 * Value rejects null, and it rejects any string not in Values; the latter is also logged.
 * ClearValue is the way to reset the choice. The value retriever returns the same Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition.Logic.Conditions;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

using Brick = GardeLor.App.Core.Model.Definition.SelectboxBrick;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "Select")]
    public class SelectboxBrickModule : AbstractBrickModule<Brick, StringDataField>,
        ISingleValueBrickModules<string>,
        IValueRetriever<string>
    {
        private readonly ILogService logger;

        public SelectboxBrickModule(
            Brick brick,
            IDataField dataField,
            IContainerModule parent,
            ILogService logger)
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

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.logger = logger;
            // Duplicates are removed, so ["a", "b", "a"] becomes ["a", "b"]. A null SelectItems
            // gives an empty list, and then every value set throws.
            this.Values = brick.SelectItems?.Distinct().ToList() ?? new List<string>();
        }

        public IEnumerable<string> Values { get; }

        string IValueRetriever<string>.GetValue()
        {
            return this.Value;
        }

        public string Value
        {
            get
            {
               return this.DataField?.Value;
            }

            set
            {
                if (value == null)
                {
                    // Null is refused here; resetting goes through ClearValue, which drops the
                    // data field.
                    throw new ArgumentNullException(paramName: nameof(value), message: "value can not be null. For Value-Reset please clear datafield.");
                }

                // Setting the current value again returns early, skipping the list check and
                // leaving the field untouched.
                if (this.Value == value)
                {
                    return;
                }

                // The match uses string equality, which is case-sensitive, so "A" does not match
                // "a".
                if (Values.All(v => v != value))
                {
                    var ex = new InvalidOperationException($"InvalidSelectionError - The user was able to select a value which is not containt in the modules SelectItems.");
                    // The error is logged before it is thrown, so a failed selection is recorded
                    // even if a caller catches it.
                    this.logger.Error(ex);
                    throw ex;
                }

                // Reuses the existing field when there is one and only creates a StringDataField
                // when none exists.
                var datafield = this.DataField ?? new StringDataField(this.BrickId);
                datafield.Value = value;
                this.DataField = datafield;
            }
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new SelectBoxBrickModuleValidator(this);
        }

        public void ClearValue()
        {
            this.DataField = null;
        }
    }
}
