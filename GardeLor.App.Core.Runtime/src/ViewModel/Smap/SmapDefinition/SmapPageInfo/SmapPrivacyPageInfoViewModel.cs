/*
 * A page-info view model for privacy pages. It takes all its behavior from the static page base
 * with PrivacyPage as the page type, and its constructor only adds null checks of its arguments.
 */
using System;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.SmapContext;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public class SmapPrivacyPageInfoViewModel : AbstractStaticSmapPageInfoViewModel<PrivacyPage>
    {
        public SmapPrivacyPageInfoViewModel(
            TokenDescriptor smapToken,
            PrivacyPage page,
            IMvxNavigationService navigationService,
            ISmapModuleCache smapModuleCache)
            : base(smapToken, page, navigationService, smapModuleCache)
        {
            // These checks run after the base constructor has already received the same arguments,
            // so any handling of null in the base happens first.
            if (smapToken is null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            if (page is null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            if (smapModuleCache is null)
            {
                throw new ArgumentNullException(nameof(smapModuleCache));
            }
        }
    }
}
