/*
 * Turns a smap's package definition into grouped page entries for display.
 * SmapPagesViewModelSource watches the smap's token and loads the matching package through the
 * loader. It then maps each page definition to an entry by its type and wraps the list in
 * SmapPagesViewModel, which pulls the about and privacy entries out of the regular pages. Each
 * token change restarts this path and yields a fresh SmapPagesViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using MvvmCross.Navigation;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition
{
    public class SmapPagesViewModel
    {
        public SmapPagesViewModel(ICollection<ISmapPageInfoViewModel> pageVMs)
        {
            if (pageVMs == null) throw new ArgumentNullException(nameof(pageVMs));

            // SingleOrDefault gives null when there is no match and throws
            // InvalidOperationException when two or more exist. A definition therefore may hold at
            // most one about page and one privacy page.
            Imprint = pageVMs.OfType<SmapAboutPageInfoViewModel>().SingleOrDefault();
            Privacy = pageVMs.OfType<SmapPrivacyPageInfoViewModel>().SingleOrDefault();

            // Order is kept. For example, [Form, About, Content, Privacy] gives RegularPages
            // [Form, Content], sets Imprint and Privacy, and makes HasImprintAndPrivacy true.
            RegularPages = pageVMs.Where(p => !(p is SmapAboutPageInfoViewModel))
                                    .Where(p => !(p is SmapPrivacyPageInfoViewModel))
                                    .ToList()
                                    .AsReadOnly();
        }

        public IReadOnlyCollection<ISmapPageInfoViewModel> RegularPages { get; }

        public SmapAboutPageInfoViewModel Imprint { get; }

        public SmapPrivacyPageInfoViewModel Privacy { get; }

        public bool HasImprint => Imprint != null;

        public bool HasPrivacy => Privacy != null;

        public bool HasImprintAndPrivacy => HasImprint && HasPrivacy;
    }
    
    [Service(typeof(SmapPagesViewModelSource), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class SmapPagesViewModelSource
    {
        private readonly ISmapLoader smapLoader;
        private readonly ISmapFormPageInfoViewModelFactory smapFormPageInfoViewModelFactory;
        private readonly IMvxNavigationService navigationService;
        private readonly ISmapModuleCache smapModuleCache;

        public SmapPagesViewModelSource(ISmapLoader smapLoader,
                                        ISmapFormPageInfoViewModelFactory smapFormPageInfoViewModelFactory,
                                        IMvxNavigationService navigationService,
                                        ISmapModuleCache smapModuleCache)
        {
            if (smapLoader == null) throw new ArgumentNullException(nameof(smapLoader));
            if (smapFormPageInfoViewModelFactory == null)
                throw new ArgumentNullException(nameof(smapFormPageInfoViewModelFactory));
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (smapModuleCache == null) throw new ArgumentNullException(nameof(smapModuleCache));

            this.smapLoader = smapLoader;
            this.smapFormPageInfoViewModelFactory = smapFormPageInfoViewModelFactory;
            this.navigationService = navigationService;
            this.smapModuleCache = smapModuleCache;
        }

        public IObservable<SmapPagesViewModel> ObserveSmapPagesViewModel(IExistingSmapViewModel smap)
        {
            if (smap == null) throw new ArgumentNullException(nameof(smap));

            // StartWith emits the current token first, so a subscriber gets pages without waiting
            // for a change. Switch drops a load still in progress once a newer token starts its
            // own load, so only the latest token's pages arrive.
            return smap.OnPropertyChanges(s => s.Token)
                       .StartWith(smap.Token)
                       .IgnoreNull()
                       .Select(token => Observable.FromAsync(() => smapLoader.GetSmapPackageAsync(token)))
                       .Switch()
                       .Select(CreateSmapPagesViewModel);
        }

        private SmapPagesViewModel CreateSmapPagesViewModel(Model.Definition.JalrefenPackage smapPackage)
        {
            var token = smapPackage.Token;
            // A null Pages collection yields an empty list, giving no regular pages and both
            // HasImprint and HasPrivacy false.
            var pageVMs = smapPackage.Definition.Pages?.Select(page => ConvertToSmapPageInfoViewModel(page, token))
                                                          .ToList() ??
                            new List<ISmapPageInfoViewModel>();
            return new SmapPagesViewModel(pageVMs);
        }

        private ISmapPageInfoViewModel ConvertToSmapPageInfoViewModel(Model.Definition.IPage page,
                                                                          TokenDescriptor token)
        {
            // Form pages go through the injected factory. The other three types are built directly
            // with the shared navigation service and module cache. Any other page type throws
            // NotImplementedException, which escapes the Select and errors the observable for that
            // package.
            return page switch
            {
                Model.Definition.FormPage     pge => smapFormPageInfoViewModelFactory.Create(token, pge),
                Model.Definition.AboutPage    pge => new SmapAboutPageInfoViewModel(token, pge, navigationService,
                    smapModuleCache),
                Model.Definition.PrivacyPage  pge => new SmapPrivacyPageInfoViewModel(token, pge, navigationService,
                    smapModuleCache),
                Model.Definition.ContentPage  pge => new SmapContentPageInfoViewModel(token, pge, navigationService,
                    smapModuleCache),
                _ => throw new NotImplementedException("Unbekannter Seitentyp")
            };
        }
    }
}
