/*
 * Shows a stored signature as an image detail page built on the image-detail base. Opening a
 * drawing view is not supported for signatures. Reset asks for confirmation, resets the module if
 * one is loaded, and then closes the page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(SignatureDetailViewModel), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SignatureDetailViewModel: AbstractImageDetailViewModel<SignatureBrickModule>
    {
        /// <summary>
        /// The base constructor takes the module cache before the log and dialog services, unlike
        /// this constructor's parameter order.
        /// </summary>
        public SignatureDetailViewModel(IMvxNavigationService navigationService,
            ILogService                                       logService,
            IUserDialogs                                      userDialogs,
            ISmapModuleCache                                  smapModuleCache)
            : base(navigationService, smapModuleCache, logService, userDialogs)
        {
            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (logService is null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (userDialogs is null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (smapModuleCache is null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }

        public string ResetBrickText
        {
            get
            {
                return AppResources.SignatureDetail_ResetBrick_Text;
            }
        }

        /// <summary>
        /// Any call throws NotSupportedException.
        /// </summary>
        protected override Task OpenPhotoDrawingViewAsync()
        {
            throw new NotSupportedException();
        }

        protected override async Task ResetAsync()
        {
            // ConfigureAwait(true) resumes on the captured context, so the page is closed there.
            var confirmed = await userDialogs.ConfirmAsync(Messages.DeleteSignature).ConfigureAwait(true);

            if (!confirmed)
            {
                return;
            }

            // With no module loaded, nothing is reset but the page still closes.
            if (BrickModule != null)
            {
                await BrickModule.ResetBrickAsync().ConfigureAwait(true);
            }

            await NavigationService.Close(this);
        }
    }
}
