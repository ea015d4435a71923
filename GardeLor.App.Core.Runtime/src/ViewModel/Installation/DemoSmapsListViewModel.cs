/*
 * Supplies demo items to the base list view model and is registered as the IDemoSmapsListViewModel
 * service. IsInitialized reports the service's demo-loaded flag. Each fetch invalidates the demo
 * cache, raises a change for IsInitialized, and then returns the service's demo list.
 */
using MvvmCross.Base;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared.IoC;
using System.Collections.Generic;
using System.Threading.Tasks;

#pragma warning disable IDE0057

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
	[Service(typeof(IDemoSmapsListViewModel))]
	public class DemoSmapsListViewModel :
		AbstractSmapsListViewModel,
		IDemoSmapsListViewModel
	{
		public DemoSmapsListViewModel(
			IAvailableSmapsService availableSmapsService,
			IMvxMainThreadAsyncDispatcher dispatcher)
			: base(availableSmapsService, dispatcher)
		{
			if (availableSmapsService == null)
				throw new System.ArgumentNullException(
					nameof(availableSmapsService));

			if (dispatcher == null)
				throw new System.ArgumentNullException(
					nameof(dispatcher));
		}

		public override bool IsInitialized =>
			this.availableSmapsService.AreDemoSmapsLoaded;

		protected override Task<IReadOnlyList<IInstallableSmapViewModel>>
			GetInstallableSmapsAsync()
		{
			// The cache is invalidated before the change is raised, so a view that rereads
			// IsInitialized sees the flag as it is after invalidation.
			this.availableSmapsService
				.InvalidateDemoSmapCache();

			RaisePropertyChanged(
				() => IsInitialized);

			return
				this.availableSmapsService
					.GetInstallableDemoSmapsAsync();
		}
	}
}
