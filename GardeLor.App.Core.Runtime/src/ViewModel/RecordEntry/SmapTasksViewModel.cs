/*
 * Lists task records and shows an online or offline hint that follows the device's connectivity.
 * The constructor seeds the hint with the online text, corrects it at once from IsConnected, then
 * subscribes weakly to connectivity changes. Each change rebuilds ToggleText through SetProperty
 * so bindings can refresh. Tasks sort by assignment date, falling back to creation date.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using IConnectivity=Plugin.Connectivity.Abstractions.IConnectivity;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
	[Service(typeof(SmapTasksViewModel))]
	public class SmapTasksViewModel : AbstractServerSmapRecordsViewModel<TaskRecordEntryViewModel>
	{
		private ToggleTextViewModel toggleText;
		private readonly IConnectivity connectivity;
		private readonly IDisposable weakSubscriptionForConnectivityChanged;

		public SmapTasksViewModel(
			IMvxNavigationService navigationService,
			IRecordEntryService recordEntryService,
			Func<IDataRecordEntry, TaskRecordEntryViewModel> recordEntryFactory,
			IMvxMessenger messenger,
			IConnectivity connectivity)
			: base(navigationService, recordEntryService, recordEntryFactory,
				messenger)
		{
			// Seeds the field so ToggleText is non-null before UpdateToggleText replaces it
			// through the setter.
			toggleText = new(AppResources.TasksPage_Online_StatusHint_Text);
			this.connectivity = connectivity;

			UpdateToggleText();

			// The returned handle is kept in a field so it stays reachable for the view model's
			// lifetime.
			weakSubscriptionForConnectivityChanged = this.connectivity.ConnectivityChangedWeakSubscribe(OnConnectivityChanged);
		}

		private void OnConnectivityChanged(object sender,
			ConnectivityChangedEventArgs e)
		{
			UpdateToggleText();
		}

		private void UpdateToggleText()
		{
			// A new ToggleTextViewModel is built on each update rather than changing the current
			// one, and it is assigned through the setter so SetProperty can notify.
			ToggleText = new(connectivity.IsConnected
				? AppResources.TasksPage_Online_StatusHint_Text
				: AppResources.TasksPage_Offline_StatusHint_Text);
		}

		public string NoDataHint => AppResources.TasksPage_NoDataHint_Text;

		public ToggleTextViewModel ToggleText
		{
			get => toggleText;
			private set => SetProperty(ref toggleText, value);
		}

		public override string Header => AppResources.SmapTasksPage_Header;

		protected override Instant? SelectKeyForSort(
			TaskRecordEntryViewModel recordItemViewModel)
		{
			// A null item is rejected with an exception rather than yielding a null sort key.
			if (recordItemViewModel == null)
			{
				throw new ArgumentNullException();
			}

			// Assignment date when set, otherwise creation date.
			return recordItemViewModel.AssignmentDate ?? recordItemViewModel.CreatedDate;
		}

		protected override bool CheckWithFilterCriteria(IDataRecordEntry e)
		{
			return RecordFilter.IsTask(e);
		}
	}
}
