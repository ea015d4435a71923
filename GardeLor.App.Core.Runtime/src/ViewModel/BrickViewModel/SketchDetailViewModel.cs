/*
 * Backs the detail page of a sketch brick. It exposes two localized label strings and fills in the
 * two hooks the image detail base class declares. One hook navigates to the sketch drawing view
 * with the current module's descriptor. The other asks the user for confirmation, resets the
 * module's brick and closes this view. Opening the drawing view does nothing when no module is
 * loaded, while a confirmed reset still closes the view in that case.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(SketchDetailViewModel))]
    public class SketchDetailViewModel : AbstractImageDetailViewModel<SketchBrickModule>
    {
        public SketchDetailViewModel(
            IMvxNavigationService navigationService,
            ISmapModuleCache smapModuleCache,
            ILogService logService,
            IUserDialogs userDialogs
        )
            : base(
                navigationService,
                smapModuleCache,
                logService,
                userDialogs
            )
        {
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

        public string EditSketchText => AppResources.SketchDetail_EditSketch_Text;

        public string ResetBrickText => AppResources.PhotoBrick_DetailPage_Command_Delete;

        /// <summary>
        /// Returns an already completed task when no module is loaded, so callers can always await
        /// the result. Otherwise the module's descriptor tells the sketch view which module to
        /// load.
        /// </summary>
        protected override Task OpenPhotoDrawingViewAsync()
        {
            if (this.BrickModule == null)
            {
                return Task.Delay(0);
            }

            return NavigationService.Navigate<SketchViewModel, BrickModuleDescriptor>(
                this.BrickModule.ModuleDescriptor
            );
        }

        /// <summary>
        /// The user must confirm before anything changes, and declining returns with the view still
        /// open. ConfigureAwait(true) resumes on the captured synchronization context, so the reset
        /// and the close that follow continue on the calling thread.
        /// </summary>
        protected override async Task ResetAsync()
        {
            var result = await userDialogs.ConfirmAsync(Messages.DeleteSketch)
                .ConfigureAwait(true);
            if (!result)
            {
                return;
            }
            
            if (BrickModule != null)
            {
                await BrickModule.ResetBrickAsync()
                    .ConfigureAwait(true);
            }

            // Runs even when no module was loaded, so a confirmed reset always leaves this page.
            await NavigationService.Close(this);
        }
    }
}
