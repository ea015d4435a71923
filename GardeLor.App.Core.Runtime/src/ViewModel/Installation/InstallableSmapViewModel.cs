/*
 * Represents one not-yet-installed item built from a token descriptor. It can install the token
 * and then return to the list, open the detail page by token id, and load the logo bytes.
 * SecurityId is present only for demo tokens. It decides which transfer call loads the logo and
 * what install receives. Logo loading runs inside a critical section and is skipped once a logo is
 * held.
 */
using MvvmCross.Navigation;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Runtime.ViewModel.Smap;
using GardeLor.App.Core.Runtime.ViewModel.SmapDetails;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Repo.Transfer.Services;
using System.Linq.Expressions;
using System.Threading.Tasks;

#pragma warning disable IDE0057
#pragma warning disable 1058

namespace GardeLor.App.Core.Runtime.ViewModel.Installation
{
	[Service(typeof(IInstallableSmapViewModel))]
	public class InstallableSmapViewModel :
		AbstractSmapViewModel,
		IInstallableSmapViewModel
	{
		public delegate IInstallableSmapViewModel Factory(
			TokenDescriptor token);

		private readonly ISmapInstallService smapInstallService;
		private readonly ITransferManager transferManager;
		private readonly IMvxNavigationService navigationService;

		public InstallableSmapViewModel(
			TokenDescriptor token,
			ISmapInstallService smapInstallService,
			ITransferManager transferManager,
			IMvxNavigationService navigationService,
			HumanReadableInstantConverter humanReadableInstantConverter)
			: base(humanReadableInstantConverter)
		{
			Token = token ??
				throw new System.ArgumentNullException(nameof(token));

			Version = EnsureNotNull
				.ForArgumentMember((
					() => token.Version
				));

			this.smapInstallService = smapInstallService ??
				throw new System.ArgumentNullException(nameof(smapInstallService));

			this.transferManager = transferManager ??
				throw new System.ArgumentNullException(nameof(transferManager));

			this.navigationService = navigationService ??
				throw new System.ArgumentNullException(nameof(navigationService));

			UpdateListItems();
		}

		public override TokenDescriptor Token { get; }

		public override VersionInfo Version { get; }

		public override bool IsInstalled => false;

		/// <summary>
		/// Null for any token that is not a DemoTokenDescriptor, which marks a regular, non-demo
		/// item.
		/// </summary>
		public string SecurityId =>
			(Token as DemoTokenDescriptor)?.SecurityId;

		#region InstallCommand
		private AsyncCommand installCommand;

		public override AsyncCommand InstallCommand
		{
			get
			{
				// Created on first read and then reused, so every binding gets the same command
				// instance.
				return installCommand ?? (installCommand =
					new AsyncCommand(InstallAsync));
			}
		}

		/// <summary>
		/// Navigation happens only after installation completes, and an exception from the install
		/// call skips it.
		/// </summary>
		private async Task InstallAsync()
		{
			await this.smapInstallService
				.InstallAsync(Token, SecurityId ?? string.Empty);

			await this.navigationService
				.Navigate<ListOfSmapsViewModel>();
		}
		#endregion

		#region OpenSmapDetailsCommand
		private AsyncCommand openSmapDetailsCommand;

		public AsyncCommand OpenSmapDetailsCommand
		{
			get
			{
				return openSmapDetailsCommand ?? (openSmapDetailsCommand =
					new AsyncCommand(OpenSmapDetailsAsync));
			}
		}

		private Task OpenSmapDetailsAsync()
		{
			return this.navigationService
				.Navigate<AvailableSmapDetailViewModel, System.Guid>(
					Token.TokenId
				);
		}
		#endregion

		protected override async Task LoadLogoAsync()
		{
			// The section is held until the method exits, so a second concurrent call waits, finds
			// the logo already set and does nothing.
			using var cs =
				await CriticalSection.CreateAsync(this);

			if (logo == null)
			{
				// With SecurityId null the asset is loaded by token id and logo id alone. A demo
				// token adds its SecurityId and uses the demo loader.
				Task<System.IO.Stream?>
					assetTask = (SecurityId == null) ?
						this.transferManager.LoadAssetAsync(
							Token.TokenId,
							Token.LogoId
						) :
						this.transferManager.LoadDemoAssetAsync(
							Token.TokenId,
							Token.LogoId,
							SecurityId
						);

				try
				{
					try
					{
						using System.IO.Stream? assetStream =
							await assetTask.ConfigureAwait(false);

						using var ms = new System.IO.MemoryStream();

						// A missing asset leaves the logo null, and returning here still runs the
						// finally block, which then raises nothing.
						if (assetStream == null)
						{
							logo = null;
							return;
						}

						await assetStream
							.CopyToAsync(ms)
							.ConfigureAwait(false);

						logo = ms.ToArray();
					}
					catch
					{
						logo = null;
					}
				}
				finally
				{
					// The change is raised only when a logo was read, so a failed load does not
					// make the view read Logo again and start the next load.
					if (logo != null)
						await RaisePropertyChanged(
							() => Logo
						);
				}
			}
		}
	}
}
