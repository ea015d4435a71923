/*
 * Opens a smap's form page in SmapPresenterViewModel. For an existing record, the smap package is
 * loaded to find its form page. For a new draft, the loader creates a draft record first. Designer
 * tokens skip that and open a preview with no record id. Every path clears the module cache just
 * before navigating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.Services
{
	[Service(typeof(ISmapFormPageNavigator), ServiceBehaviour.InstancePerLifetimeScope)]
	public class SmapFormPageNavigator : ISmapFormPageNavigator
	{
		//--------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------

		private readonly ISmapLoader smapLoader;
		private readonly IMvxNavigationService navigationService;
		private readonly ISmapModuleCache smapModuleCache;

		//--------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------

		public SmapFormPageNavigator(
			ISmapLoader smapLoader,
			IMvxNavigationService navigationService,
			ISmapModuleCache smapModuleCache)
		{
			this.smapLoader = smapLoader;
			this.navigationService = navigationService;
			this.smapModuleCache = smapModuleCache;
		}

		//--------------------------------------------------------------------------
		// Public
		//--------------------------------------------------------------------------

		public async Task OpenDataRecordAsync(TokenDescriptor token, Guid localRecordId)
		{
			var smapPackage = await smapLoader.GetSmapPackageAsync(token).ConfigureAwait(true);

			// Returns null when the definition or pages are null or no form page exists. It throws
			// if there is more than one form page. In the null case the method returns without
			// navigating.
			var formPage = smapPackage.Definition?.Pages?.OfType<FormPage>().SingleOrDefault();
			if (formPage is not null)
			{
				await OpenDataRecordAsync(token, localRecordId, formPage).ConfigureAwait(false);
			}
		}

		public Task OpenDataRecordAsync(TokenDescriptor token, Guid localRecordId, FormPage page)
		{
			var smapNavigationObject = new SmapPresenterNavigationObject
			{
				TokenId = token.TokenId,
				PageId = page.BrickId,
				DataRecordId = localRecordId
			};

			// The module cache is cleared before each navigation to the presenter; the preview
			// path does the same.
			smapModuleCache.Forget();

			return navigationService.Navigate<SmapPresenterViewModel, SmapPresenterNavigationObject>(smapNavigationObject);
		}

		public async Task OpenNewDraftAsync(TokenDescriptor smapToken, FormPage formPage)
		{
			// Designer tokens open a preview. No draft record is created, and DataRecordId stays
			// Guid.Empty. The page's BrickId goes through EnsureNotNull before use.
			if (smapToken.IsDesignerToken)
			{
				var formPageName = EnsureNotNull.ForArgumentMember(() => formPage.BrickId);
				await OpenSmapPageForPreviewSmapAsync(smapToken.TokenId, formPageName).ConfigureAwait(false);
				return;
			}

			// The new draft's id is then opened like any existing record through the page-taking
			// overload.
			var instanceId = await smapLoader.CreateDraftDataRecordAsync(smapToken).ConfigureAwait(true);

			await OpenDataRecordAsync(smapToken, instanceId, formPage).ConfigureAwait(false);
		}

		//--------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------

		private Task OpenSmapPageForPreviewSmapAsync(Guid tokenId, string? pageId)
		{
			var smapNavigationObject = new SmapPresenterNavigationObject
			{
				TokenId = tokenId,
				PageId = pageId
			};

			smapModuleCache.Forget();

			return navigationService.Navigate<SmapPresenterViewModel, SmapPresenterNavigationObject>(smapNavigationObject);
		}
	}
}
