/*
 * Keeps an observable list of installable item view models that a subclass fetches, and derives
 * flags from whether that list has content. UpdateAsync awaits the subclass's
 * GetInstallableSmapsAsync and then replaces the collection's contents on the main thread through
 * the dispatcher. ClearAsync empties it the same way. DependsOn attributes declare which
 * properties each flag is derived from, and the adapter built in the constructor is handed this
 * instance.
 */
using MvvmCross.Base;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
	public abstract class AbstractSmapsListViewModel :
		MvxNotifyPropertyChanged,
		IContainsDependOnCollection
	{
		protected readonly IAvailableSmapsService availableSmapsService;

		private readonly IMvxMainThreadAsyncDispatcher dispatcher;

		private DependOnCollectionAdapter dependOnCollectionAdapter;

		protected AbstractSmapsListViewModel(
			IAvailableSmapsService availableSmapsService,
			IMvxMainThreadAsyncDispatcher dispatcher)
		{
			this.availableSmapsService = availableSmapsService;
			this.dispatcher = dispatcher;

			// Assigned through the property so the adapter is set before any caller can read it.
			DependOnCollectionAdapter = new DependOnCollectionAdapter(this);
		}

		public DependOnCollectionAdapter DependOnCollectionAdapter
		{
			get => this.dependOnCollectionAdapter;
			// Null is rejected, so the adapter can be replaced later but never removed.
			set
			{
				if (value == null)
					throw new System.ArgumentNullException(
						nameof(value));

				this.dependOnCollectionAdapter = value;
			}
		}

		[DependsOn(nameof(InstallableSmaps))]
		public abstract bool IsInitialized { get; }

		[DependsOn(nameof(IsInitialized))]
		[DependsOn(nameof(InstallableSmaps))]
		public bool AreSmapsAvailable =>
			IsInitialized &&
			InstallableSmaps.Any();

		/// <summary>
		/// True only when initialized with an empty collection, for example after a fetch that
		/// returned zero items.
		/// </summary>
		[DependsOn(nameof(IsInitialized))]
		[DependsOn(nameof(AreSmapsAvailable))]
		public bool InitializedButNoSmapsAvailable =>
			IsInitialized &&
			!AreSmapsAvailable;

		public MvxObservableCollection<IInstallableSmapViewModel> InstallableSmaps { get; } =
			new MvxObservableCollection<IInstallableSmapViewModel>();

		public async Task UpdateAsync()
		{
			IReadOnlyList<IInstallableSmapViewModel>
				installableSmaps = await GetInstallableSmapsAsync();

			// Only ReplaceWith runs on the main thread, after the whole list is ready, so the
			// collection changes in one step instead of item by item during the fetch.
			await this.dispatcher
				.ExecuteOnMainThreadAsync(() => InstallableSmaps
					.ReplaceWith(installableSmaps), false);
		}

		protected abstract Task<IReadOnlyList<IInstallableSmapViewModel>>
			GetInstallableSmapsAsync();

		public async Task ClearAsync()
		{
			await this.dispatcher
				.ExecuteOnMainThreadAsync(() => InstallableSmaps.Clear(), false);
		}
	}
}
