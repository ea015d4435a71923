/*
 * Runs a subclass's extra loading step and then raises Loaded once the base class reports that the
 * brick module has loaded. Views can subscribe to Loaded to learn when data derived from the
 * module is ready.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public abstract class AbstractDataSetBrickViewModel : AbstractBrickDetailViewModel<DataSetBrickModule>
    {
        protected AbstractDataSetBrickViewModel(IMvxNavigationService navigationService, ILogService logService,
            IUserDialogs userDialogs, ISmapModuleCache smapModuleCache) : base(navigationService, logService,
            userDialogs, smapModuleCache)
        {
        }

        public event Action Loaded;

        public string BrickHeader => BrickModule?.Brick?.Label ?? string.Empty;

        protected abstract void LoadBrickModuleSecondary();

        /// <summary>
        /// Sealed so that no subclass can skip the Loaded event: LoadBrickModuleSecondary runs
        /// first, so handlers see its results, and an exception there stops Loaded from firing.
        /// </summary>
        protected sealed override void BrickModuleLoaded()
        {
            LoadBrickModuleSecondary();
            Loaded?.Invoke();
        }
    }
}
