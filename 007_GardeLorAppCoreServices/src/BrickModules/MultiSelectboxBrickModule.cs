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

        protected override IModuleValidator CreateNewValidator() => new MultiSelectBrickModuleValidator(this);
    }
}
