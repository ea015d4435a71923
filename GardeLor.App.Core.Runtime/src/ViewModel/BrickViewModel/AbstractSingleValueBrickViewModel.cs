/*
 * Base view model for bricks holding one typed value. Value reads and writes pass straight through
 * to the module, so the view model keeps no copy of its own.
 */
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;
using JetBrains.Annotations;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public abstract class
        AbstractSingleValueBrickViewModel<TBrickModule, TBrick, TValue> : AbstractBrickViewModel<TBrickModule, TBrick>
        where TBrickModule : AbstractBrickModule<TBrick>, ISingleValueBrickModules<TValue>
        where TBrick : AbstractBrick
    {
        protected AbstractSingleValueBrickViewModel(TBrickModule brickModule) : base(brickModule) { }

        public virtual TValue? Value
        {
            get => BrickModule.Value;
            set => BrickModule.Value = value;
        }
    }
}
