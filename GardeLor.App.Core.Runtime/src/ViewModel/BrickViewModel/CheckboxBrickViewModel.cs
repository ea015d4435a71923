/*
 * Registers a checkbox brick view model under the key "Checkbox" for IIdentifiedBrickViewModel. It
 * is a boolean single-value view model over a CheckboxBrickModule.
 */
using System;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Checkbox")]
    public class CheckboxBrickViewModel : AbstractSingleValueBrickViewModel<CheckboxBrickModule, CheckboxBrick, bool>
    {
        public CheckboxBrickViewModel(CheckboxBrickModule brickModule) : base(brickModule)
        {
            // This check runs only after the base constructor has already received the module.
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }
    }
}
