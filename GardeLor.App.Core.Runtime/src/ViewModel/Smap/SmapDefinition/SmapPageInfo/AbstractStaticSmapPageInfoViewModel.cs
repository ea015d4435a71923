/*
 * Backs a page entry that opens a page in the smap presenter. Subclasses pass a token and a page.
 * The constructor keeps only the page's BrickId and Label, so later changes to the page object
 * reach neither Title nor navigation. OpenCommand navigates to SmapPresenterViewModel with the
 * token id and that page id.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Command;
using MvvmCross.Navigation;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public abstract class AbstractStaticSmapPageInfoViewModel<TPage> : IStaticSmapPageInfoViewModel
        where TPage : Model.Definition.IPage
    {
        private readonly TokenDescriptor smapToken;
        private readonly string pageId;
        private readonly IMvxNavigationService navigationService;
        private readonly ISmapModuleCache smapModuleCache;

        protected AbstractStaticSmapPageInfoViewModel(TokenDescriptor smapToken,
                                                      TPage page,
                                                      IMvxNavigationService navigationService,
                                                      ISmapModuleCache smapModuleCache)
        {
            this.smapToken = smapToken;
            pageId = page.BrickId;
            Title = page.Label;
            this.navigationService = navigationService;
            this.smapModuleCache = smapModuleCache;

            OpenCommand = new AsyncCommand(OpenAsync);
        }

        public string Title { get; }

        public AsyncCommand OpenCommand { get; }

        /// <summary>
        /// The module cache is cleared through Forget before navigation starts, not after. The
        /// returned task is the navigation call's own task.
        /// </summary>
        private Task OpenAsync()
        {
            var navigationObject = new SmapPresenterNavigationObject
            {
                TokenId = smapToken.TokenId,
                PageId = pageId
            };

            smapModuleCache.Forget();
            return navigationService.Navigate<SmapPresenterViewModel, SmapPresenterNavigationObject>(navigationObject);
        }
    }
}
