/*
 * Entry for a package's content page. Title and navigation to the presenter come from the shared
 * static base; this type only fixes the page type to ContentPage and checks its arguments. Unlike
 * about pages, SmapPagesViewModel keeps these entries in RegularPages.
 */
using System;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.SmapContext;
using MvvmCross.Navigation;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public class SmapContentPageInfoViewModel : AbstractStaticSmapPageInfoViewModel<Model.Definition.ContentPage>
    {
        public SmapContentPageInfoViewModel(TokenDescriptor smapToken,
                                            Model.Definition.ContentPage page,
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
