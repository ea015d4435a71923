/*
 * Shows each release announcement once as an alert and stores the ids of those already shown. On a
 * fresh installation no alert appears, and every id is stored as shown. Otherwise the stored ids
 * are read and subtracted from the list. The remaining announcements are then shown in list order,
 * and each id is stored right after its alert is dismissed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ReleaseAnnouncements
{
	[Service(typeof(IReleaseAnnouncementsPresenter), ServiceBehaviour.InstancePerLifetimeScope)]
	public class ReleaseAnnouncementsPresenter : IReleaseAnnouncementsPresenter
	{
		//--------------------------------------------------------------------------
		// Fields
		//--------------------------------------------------------------------------

		private readonly IRuntimeRepo runtimeRepo;
		private readonly IReleaseAnnouncementsRepo releaseAnnouncementsRepo;
		private readonly IUserDialogs userDialogs;

		/// <summary>
		/// Entries are matched by their fixed GUID. Changing an id makes that entry show again to
		/// users who already saw it. A new entry with a new id is shown once to existing
		/// installations.
		/// </summary>
		[Localizable(false)]
		private readonly IReadOnlyList<ReleaseAnnouncement> releaseAnnouncements = new List<ReleaseAnnouncement>
		{
			new ReleaseAnnouncement(Guid.Parse("1D277043-02F5-4AF7-BC8B-F18E6732BC4F"), AppResources.ReleaseAnnouncement_CurrentToDraft_Title, AppResources.ReleaseAnnouncement_CurrentToDraft_Message),
		};

		//--------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------

		public ReleaseAnnouncementsPresenter(
			IRuntimeRepo runtimeRepo,
			IReleaseAnnouncementsRepo releaseAnnouncementsRepo,
			IUserDialogs userDialogs)
		{
			this.runtimeRepo = runtimeRepo;
			this.releaseAnnouncementsRepo = releaseAnnouncementsRepo;
			this.userDialogs = userDialogs;
		}

		//--------------------------------------------------------------------------
		// Public
		//--------------------------------------------------------------------------

		public async Task ShowAsync()
		{
			// Fresh installs store every id without showing anything, so none of these
			// announcements appear later either.
			if (runtimeRepo.IsFreshInstallation)
			{
				var idsToBeShown = releaseAnnouncements
					.Select(x => x.Id);

				await releaseAnnouncementsRepo.WriteShownIdsAsync(idsToBeShown).ConfigureAwait(false);
				return;
			}

			var shownIds = await releaseAnnouncementsRepo.ReadShownIdsAsync().ConfigureAwait(true);

			// Join keeps the announcements whose id is among the stored ids. For example, with
			// entries A and B and stored {A}, it yields A, so Except leaves only B. Except also
			// drops repeats from duplicate stored ids.
			var shownAnnouncements = releaseAnnouncements
				.Join(
					shownIds,
					x => x.Id,
					y => y,
					(x, _) => x);

			var unshownAnnouncements = releaseAnnouncements
				.Except(shownAnnouncements);

			foreach (var announcement in unshownAnnouncements)
			{
				// ConfigureAwait(true) keeps each alert on the captured context.
				await userDialogs.AlertAsync(ConvertToAlertConfig(announcement)).ConfigureAwait(true);
				// The id is stored only after the alert is dismissed. If the app stops while it is
				// open, the announcement shows again next time.
				await releaseAnnouncementsRepo.WriteShownIdAsync(announcement.Id).ConfigureAwait(false);
			}
		}

		//--------------------------------------------------------------------------
		// Private
		//--------------------------------------------------------------------------

		private static AlertConfig ConvertToAlertConfig(ReleaseAnnouncement a)
		{
			return new AlertConfig
			{
				Title = a.Title,
				Message = a.Message,
				OkText = AppResources.ReleaseAnnouncement_Dialog_OK
			};
		}

		//--------------------------------------------------------------------------
		// Subclasses
		//--------------------------------------------------------------------------

		private class ReleaseAnnouncement
		{
			public ReleaseAnnouncement(Guid id, string title, string message)
			{
				Id = id;
				Title = title;
				Message = message;
			}

			public Guid Id { get; }

			public string Title { get; }

			public string Message { get; }
		}
	}
}
