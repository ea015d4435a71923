/*
 * Entry for a package's about page. Title and navigation to the presenter come from the shared
 * static base; this type only fixes the page type to AboutPage and checks its arguments.
 * SmapPagesViewModel lifts it out of the regular pages as Imprint.
 */
using System;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.SmapContext;
using MvvmCross.Navigation;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public class SmapAboutPageInfoViewModel : AbstractStaticSmapPageInfoViewModel<Model.Definition.AboutPage>
    {
        public SmapAboutPageInfoViewModel(TokenDescriptor smapToken,
                                          Model.Definition.AboutPage page,
                                          IMvxNavigationService navigationService,
                                          ISmapModuleCache smapModuleCache)
            : base(smapToken, page, navigationService, smapModuleCache)
        {
            // All four arguments are required. A null one raises ArgumentNullException naming that
            // parameter.
            if (smapToken == null) throw new ArgumentNullException(nameof(smapToken));
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (smapModuleCache == null) throw new ArgumentNullException(nameof(smapModuleCache));
        }
    }
}
