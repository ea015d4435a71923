/*
 * Shows a fixed image brick on its own detail page, using the shared image detail base class. The
 * image can't be drawn on or removed here, so both hooks the base declares, opening a drawing view
 * and resetting, are implemented as no-ops.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(StaticImageDetailViewModel))]
    public class StaticImageDetailViewModel : AbstractImageDetailViewModel<StaticImageBrickModule>
    {
        public StaticImageDetailViewModel(
            IMvxNavigationService navigationService,
            ISmapModuleCache smapModuleCache,
            ILogService logService,
            IUserDialogs userDialogs
        ) : base(
            navigationService,
            smapModuleCache,
            logService,
            userDialogs
        )
        {
            // Each of the four services is checked, and a null one throws ArgumentNullException
            // naming that parameter.
            if (navigationService == null)
            {
                throw new ArgumentNullException("navigationService");
            }

            if (smapModuleCache == null)
            {
                throw new ArgumentNullException("smapModuleCache");
            }

            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException("userDialogs");
            }
        }
        
        /// <summary>
        /// Returns a completed task, so awaiting callers continue at once and no navigation
        /// happens.
        /// </summary>
        protected override Task OpenPhotoDrawingViewAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Also completes immediately and leaves the module untouched, unlike the sketch detail
        /// page, which confirms and resets.
        /// </summary>
        protected override Task ResetAsync()
        {
            return Task.CompletedTask;
        }
    }
}
