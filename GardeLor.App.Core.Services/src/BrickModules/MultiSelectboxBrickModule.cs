using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Field module for multi-select bricks storing the chosen strings.
    /// </summary>
    [Service(typeof(IBrickModule), "MultiSelect", ServiceBehaviour.NewInstance)]
    public class MultiSelectboxBrickModule : AbstractBrickModule<MultiSelectboxBrick, MultiStringDataField>
    {
        private readonly ILogService logService;

        public MultiSelectboxBrickModule(MultiSelectboxBrick brick, IDataField dataField, IContainerModule parent, ILogService logService)
            : base(brick, dataField, parent)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            this.logService = logService;
        }

        /// <summary>
        /// A definition without items yields an empty list, so callers never receive null.
        /// </summary>
        public IEnumerable<string> SelectableItems => Brick.SelectItems ?? Enumerable.Empty<string>();

        /// <summary>
        /// Stores the complete selection; an empty selection clears the data field. Every item must
        /// be one of the selectable items (exact, case-sensitive).
        /// </summary>
        public void SetSelectedItems(List<string> selectedItems)
        {
            if (selectedItems is null)
            {
                throw new ArgumentNullException(nameof(selectedItems));
            }

            if (selectedItems.Count == 0)
            {
                DataField = null;
                return;
            }

            if (selectedItems.Any(item => !SelectableItems.Contains(item)))
            {
                var ex = new InvalidOperationException("InvalidSelectionError - The user was able to select a value which is not contained in the modules SelectItems.");
                // Logged before being thrown, so the error is recorded even if a caller catches it.
                logService.Error(ex);
                throw ex;
            }

            // The existing field is reused when present, so its metadata is kept; the list is
            // copied so later changes of the caller's list do not reach the field.
            var field = DataField ?? new MultiStringDataField(BrickId);
            field.Values = new List<string>(selectedItems);
            DataField = field;
        }

        protected override IModuleValidator CreateNewValidator() => new MultiSelectBrickModuleValidator(this);
    }
}
