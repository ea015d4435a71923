/*
 * Implements IPageNavigator on top of the MvvmCross navigation service. One method opens the smap
 * list. The other opens SmapStartViewModel with a SmapNavigationObject holding only the token id.
 * Both return the service's Task<bool> unchanged.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using GardeLor.App.Core.Runtime.ViewModel;
using GardeLor.App.Core.Services.Navigation;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Runtime.NavigationObjects
{
	[Service(typeof(IPageNavigator), ServiceBehaviour.InstancePerLifetimeScope)]
	public class PageNavigator : IPageNavigator
	{
		private readonly IMvxNavigationService navigationService;

		public PageNavigator(IMvxNavigationService navigationService)
		{
			this.navigationService = navigationService;
		}

		public Task<bool> ToMainPageAsync()
		{
			return navigationService.Navigate<ListOfSmapsViewModel>();
		}

		public Task<bool> ToSmapAsync(Guid tokenId)
		{
			Task<bool> result = navigationService.Navigate<SmapStartViewModel, SmapNavigationObject>(
				new SmapNavigationObject
				{
					TokenId = tokenId
				});

			return result;
		}
	}
}
